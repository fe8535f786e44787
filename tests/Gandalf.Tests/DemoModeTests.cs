using System.Linq;
using CyveZo.App.Model;
using Gandalf.Droid.Areas.More;
using Gandalf.Terms;
using Gandalf.ViewModels;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class DemoModeTests
    {
        /// <summary>
        /// A user without paired hearing aids leaves demo mode from More and comes to the welcome
        /// screen; its demo mode link enters demo mode again, on a main screen on top (with the
        /// notices demo mode shows there), whose More tab leaves demo mode a second time.
        /// </summary>
        [Fact]
        public void LeavingDemoModeFromMoreShowsTheWelcomeScreenWhoseDemoModeLinkEntersItAgain()
        {
            Android.OS.Looper.PrepareMainLooper();
            var hearingModel = Mvx.IoCProvider.Resolve<IHearingModel>();
            Mvx.IoCProvider.Resolve<IConnectionManager>().ForgetSystem(true);
            for (var time = 0; time < 2; time++)
            {
                Mvx.IoCProvider.Resolve<ITermsManager>().AcceptTerms();
                try
                {
                    var main = Screen.Main;
                    Screen.Tap(main.BottomMenu.MoreTab);
                    Screen.TapMenuItem<MoreFragment>(main, global::Resources.Strings.MoreApplicationExitDemo);

                    Assert.True(RunningApp.PumpUntil(() => ShownScreen.Top is Gandalf.Droid.Areas.Main.WelcomeScreenActivity));
                    Assert.False(hearingModel.DemoMode);
                }
                finally
                {
                    Mvx.IoCProvider.Resolve<ITermsManager>().DeclineTerms();
                }

                ShownScreen.Tap(global::Resources.Strings.WelcomeSecondaryLink);

                Assert.True(RunningApp.PumpUntil(() => hearingModel.DemoMode && ShownScreen.Top is Gandalf.Droid.MainActivity));
                RunningApp.AnswerStartNotices();
                Assert.IsType<Gandalf.Droid.MainActivity>(ShownScreen.Top);
                Assert.True(hearingModel.CurrentHearingSystem.HearingSystemFullyConnected());
            }
        }
    }
}
