using System.Linq;
using Android.Widget;
using CyveZo.App.Model;
using Gandalf.Classes;
using Gandalf.Droid.Areas.Home;
using Gandalf.Droid.Areas.Home.Cards;
using Gandalf.Droid.Areas.More;
using Gandalf.ReceiverInEar;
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
        /// A user without paired hearing aids leaves demo mode from More (its short rows one line high) and
        /// comes to the welcome screen; its demo mode link enters demo mode again, on a main screen on top (with the
        /// notices demo mode shows there, and its cards' pictures in place), whose More tab leaves demo mode a second time.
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
                    Assert.True(RunningApp.PumpUntil(() => Screen.MenuItem<MoreFragment>(main, "MoreGeneralSupportText")?.IsLayoutRequested == false));
                    Assert.Equal(Screen.MenuItem<MoreFragment>(main, "MoreGeneralAboutText").Height, Screen.MenuItem<MoreFragment>(main, "MoreGeneralSupportText").Height); // one line each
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
                Assert.Equal(RieErrorState.Ok, Mvx.IoCProvider.Resolve<IReceiverInEarManager>().CurrentRieStatus.ErrorState); // the demo receivers are in order

                // Home's cards show their pictures: each at a place, the shown card's on the screen.
                var cards = Screen.Fragment<HomeFragment>().View.Views<CardsViewPager>().Single();
                Assert.True(RunningApp.PumpUntil(() => cards.Width > 0 && !cards.IsLayoutRequested));
                Assert.All(cards.Views<ImageView>().Where(image => image.Id == Droid.Resource.Id.cardBgImage), picture => Assert.True(float.IsFinite(Screen.InWindow(picture).X), "a card's picture lies at x NaN"));
                var shown = ((CardView)cards.Adapter.SelectedView).CardBackgroundView;
                var (window, x, _) = Screen.InWindow(shown);
                Assert.InRange(x, 0, window.Width - shown.Width);
            }
        }
    }
}
