using System.Linq;
using Android.App;
using CyveZo.App.Model;
using Gandalf.Terms;
using Gandalf.ViewModels;
using MvvmCross;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class DemoModeTests
    {
        /// <summary>
        /// A user without paired hearing aids leaves demo mode from More and comes to the welcome
        /// screen; its demo mode link enters demo mode again, on the main screen alone (with the
        /// notices demo mode shows there).
        /// </summary>
        [Fact]
        public void LeavingDemoModeFromMoreShowsTheWelcomeScreenWhoseDemoModeLinkEntersItAgain()
        {
            Android.OS.Looper.PrepareMainLooper();
            var hearingModel = Mvx.IoCProvider.Resolve<IHearingModel>();
            Mvx.IoCProvider.Resolve<ITermsManager>().AcceptTerms();
            try
            {
                Mvx.IoCProvider.Resolve<IConnectionManager>().ForgetSystem(true);
                var more = ((MainViewModel)((IMvxView)ShownScreen.Top).ViewModel).More;
                more.Menu.MenuItemClick.Execute(more.Menu.Groups.SelectMany(g => g.Items).Single(i => i.Text?.Text == global::Resources.Strings.MoreApplicationExitDemo));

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
            Assert.Equal(new[] { typeof(Gandalf.Droid.MainActivity) }, ActivityThread.Activities.Select(a => a.GetType()));
            Assert.True(hearingModel.CurrentHearingSystem.HearingSystemFullyConnected());
        }
    }
}
