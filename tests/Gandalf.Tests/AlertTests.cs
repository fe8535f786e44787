using System.Linq;
using Android.App;
using Android.Views;
using CyveZo.App.Model;
using CyveZo.XPlatform.HardwareExtensions;
using Gandalf.Droid;
using Gandalf.Droid.Areas.Connectivity;
using Gandalf.Managers;
using Gandalf.Classes;
using Gandalf.ReceiverInEar;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class AlertTests
    {
        /// <summary>The receiver data an instrument reports: version 1, a receiver attached or not, checksummed.</summary>
        private static byte[] ReceiverData(bool attached)
        {
            var data = new byte[] { 1, (byte)(attached ? 0x11 : 0x10), 2, 1, 0, 3, 2, 1, 0, 3, 0, 0 };
            var crc = ReceiverDataParser.Crc16(data, 0, 10);
            data[10] = (byte)crc;
            data[11] = (byte)(crc >> 8);
            return data;
        }

        /// <summary>
        /// With the instruments paired, a receiver fault on the left shows its dialog and the
        /// status tab's fault mark; once repaired the status is Ok again, and a second fault shows
        /// the dialog again.
        /// </summary>
        [Fact]
        public void AReceiverFaultShowsItsDialogAgainAfterARepair()
        {
            using var paired = new PairedDemoInstruments();
            var rie = Mvx.IoCProvider.Resolve<IReceiverInEarManager>();
            var left = (HearingInstrument)paired.HearingModel.LiveHearingSystem.Left;
            var status = Screen.Fragment<ConnectivityFragment>();
            try
            {
                for (var fault = 1; fault <= 2; fault++)
                {
                    left.SetReceiverInEarState(ReceiverData(attached: false));
                    Assert.True(RunningApp.PumpUntil(() => Screen.DialogTitle() == "RieNotificationTitleCriticalError"), $"no dialog for fault {fault}");
                    Assert.Equal("RieNotificationBodyCriticalErrorLeft", Screen.Dialog().ViewModel.MessageViewModel.Text.Text);
                    Assert.True(RunningApp.PumpUntil(() => status.View.FindViewById(Resource.Id.connectivityRechargeCapsuleErrorImageLeft).Visibility == ViewStates.Visible));
                    Screen.CloseDialog();

                    left.SetReceiverInEarState(ReceiverData(attached: true));
                    Assert.True(RunningApp.PumpUntil(() => rie.CurrentRieStatus.ErrorState == RieErrorState.Ok));
                    Assert.True(RunningApp.PumpUntil(() => status.View.FindViewById(Resource.Id.connectivityRechargeCapsuleErrorImageLeft).Visibility != ViewStates.Visible));
                }
            }
            finally
            {
                left.SetReceiverInEarState(ReceiverData(attached: true));
            }
        }

        /// <summary>
        /// With the instruments paired and the app out of focus under a system dialog, the left battery
        /// running low posts a notification with its title and body, and tapping it opens the main
        /// screen (a stopped main screen hears no battery: it drops its hearing-system handlers).
        /// </summary>
        [Fact]
        public void ALowBatteryInTheBackgroundPostsANotificationThatOpensTheMainScreen()
        {
            using var paired = new PairedDemoInstruments();
            var left = (HearingInstrument)paired.HearingModel.LiveHearingSystem.Left;
            Notification posted = null;
            try
            {
                ActivityThread.ShowSystemDialog();
                left.SetBatteryLevel(1);
                Assert.True(RunningApp.PumpUntil(() => (posted = NotificationManager.FromContext(Application.Context).ActiveNotifications
                    .FirstOrDefault(n => n.Title == "WatchSystemBatteryLowNotificationTitle")) != null));
                Assert.Equal("WatchSystemBatteryLowNotificationBodyLeft", posted.Text);

                posted.ContentIntent.Send(); // the user taps it
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.CurrentActivity is MainActivity main && main.HasWindowFocus));
            }
            finally
            {
                left.SetBatteryLevel(10);
            }
        }

        /// <summary>
        /// With the instruments paired as a system of the UltraFocus platform and only the left
        /// one connected (the right in its charger), selecting the UltraFocus program shows its
        /// dialog.
        /// </summary>
        [Fact]
        public void SelectingTheUltraFocusProgramShowsItsDialog()
        {
            using var paired = new PairedDemoInstruments();
            var system = (HearingSystem)paired.HearingModel.LiveHearingSystem;
            var right = (HearingInstrument)system.Right;
            system.SelectedProgramIndex(ProgramIndex.P2, false);
            try
            {
                system.SetConfiguration(HearingSystemConfiguration.Make2);
                right.SetState(HearingInstrumentState.Disconnected);
                right.SetBatteryChargerState(HIBatteryChargingState.Charging);

                var carousel = Screen.Fragment<Gandalf.Droid.Areas.Home.HomeFragment>().View.Views<Gandalf.Droid.Areas.Home.TopCarousel.TopCarouselLayout>().Single();
                Screen.Tap(carousel.Views<Gandalf.Droid.Shared.ViewControls.PresetItemControl>().Single(i => ((Gandalf.Home.Program.ProgramItemViewModel)i.DataContext).EnvironmentId == 15));
                Assert.True(RunningApp.PumpUntil(() => Screen.DialogTitle() == "BeastOneHearingAidNotificationTitle"));
                Assert.Equal(15u, system.Left.SelectedProgram.UnifiedEnvironmentId);
                Screen.CloseDialog();
            }
            finally
            {
                system.SetConfiguration(HearingSystemConfiguration.Binaural);
                right.SetBatteryChargerState(HIBatteryChargingState.NotCharging);
                right.SetState(HearingInstrumentState.Connected);
                system.SelectedProgramIndex(ProgramIndex.P1, false);
            }
        }
    }
}
