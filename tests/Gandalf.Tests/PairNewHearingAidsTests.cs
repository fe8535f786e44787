using System.Linq;
using Android.App;
using CyveZo.App.Model;
using Gandalf.ViewModels;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class PairNewHearingAidsTests
    {
        /// <summary>
        /// With hearing aids paired, More offers to pair new ones; confirming forgets the paired
        /// ones and starts again at the welcome screen, from which the pairing flow pairs the
        /// hearing aids found (declined once: no hearing aids found, try again), back on a main screen on top.
        /// </summary>
        [Fact]
        public void PairingNewHearingAidsFromMoreForgetsThePairedOnesAndPairsTheOnesFound()
        {
            using var paired = new PairedDemoInstruments();
            var main = (Gandalf.Droid.MainActivity)ShownScreen.Top;
            Screen.Tap(main.BottomMenu.MoreTab);
            Screen.TapMenuItem<Gandalf.Droid.Areas.More.MoreFragment>(main, "ConnectingNewHiButtonLabel");
            var forget = paired.Shown<DialogViewModel>();
            Screen.Tap(Screen.Dialog().View, forget.Buttons.Last());

            Assert.True(RunningApp.PumpUntil(() => ShownScreen.Top is Gandalf.Droid.Areas.Main.WelcomeScreenActivity));
            Assert.Equal(HearingSystemConfiguration.Undefined, paired.HearingModel.LiveHearingSystem.Configuration);

            paired.TapLetsGetStarted();
            paired.PairThroughWizard(declineFirst: true);

            Assert.IsType<Gandalf.Droid.MainActivity>(ActivityThread.Activities.Last());
            Assert.Equal(HearingSystemConfiguration.Binaural, paired.HearingModel.LiveHearingSystem.Configuration);
            Assert.True(paired.HearingModel.LiveHearingSystem.HearingSystemFullyConnected());
        }
    }
}
