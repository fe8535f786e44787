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
        /// hearing aids found, back on a main screen on top.
        /// </summary>
        [Fact]
        public void PairingNewHearingAidsFromMoreForgetsThePairedOnesAndPairsTheOnesFound()
        {
            using var paired = new PairedDemoInstruments();
            var more = ((MainViewModel)((IMvxView)ShownScreen.Top).ViewModel).More;
            more.Menu.MenuItemClick.Execute(more.Menu.Groups.SelectMany(g => g.Items).Single(i => i.Text?.Text == global::Resources.Strings.ConnectingNewHiButtonLabel));
            paired.Shown<DialogViewModel>().Buttons.Last().Click.Execute(null);

            Assert.True(RunningApp.PumpUntil(() => ShownScreen.Top is Gandalf.Droid.Areas.Main.WelcomeScreenActivity));
            Assert.Equal(HearingSystemConfiguration.Undefined, paired.HearingModel.LiveHearingSystem.Configuration);

            paired.TapLetsGetStarted();
            paired.PairThroughWizard();

            Assert.IsType<Gandalf.Droid.MainActivity>(ActivityThread.Activities.Last());
            Assert.Equal(HearingSystemConfiguration.Binaural, paired.HearingModel.LiveHearingSystem.Configuration);
            Assert.True(paired.HearingModel.LiveHearingSystem.HearingSystemFullyConnected());
        }
    }
}
