/*
 * Drives charging state, battery level and connection state directly on the hearing model's
 * instruments, then polls the Home and connectivity views until they reflect the change. The first
 * test checks the overlay that covers Home while charging. The second checks each side's battery
 * circle, the low-battery and lost-side dialogs, and the "Show me how" path into help and back.
 * Each test changes shared instrument state inside try and restores it in finally, so the next
 * test in the collection sees connected, charged instruments.
 */
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using CyveZo.App.Model;
using Gandalf.Droid;
using Gandalf.Droid.Areas.Connectivity;
using Gandalf.Droid.Areas.Home;
using Gandalf.Droid.Areas.Personal.Learning;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Help;
using MvvmCross;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class StatusTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so this is resolved once per test.
        /// </summary>
        private readonly IHearingModel model = Mvx.IoCProvider.Resolve<IHearingModel>();

        /// <summary>
        /// Home is usable (its overlay hidden) while the instruments are connected; while both are
        /// in their charger the overlay covers it, and it goes once they are taken out and have
        /// reconnected.
        /// </summary>
        [Fact]
        public void HomeIsUsableWhileConnectedAndCoveredWhileCharging()
        {
            Android.OS.Looper.PrepareMainLooper();
            // Cast to HearingInstrument for its Set methods; the finally block relies on this
            // list's order to restore each instrument.
            var instruments = model.CurrentHearingSystem.Instruments.Cast<HearingInstrument>().ToList();
            // Each instrument's charging state before the test, in the same order as instruments.
            var outOfCharger = instruments.Select(hi => hi.BatteryChargingState).ToList();
            var overlay = Screen.Find<HomeDisableStateView>(Screen.Fragment<HomeFragment>().View);
            var state = Screen.Fragment<HomeFragment>().ViewModel.DisableStateModel;
            // Confirms the starting state before changing anything, so an overlay left over from
            // another test fails here.
            Assert.True(RunningApp.PumpUntil(() => overlay.Visibility == ViewStates.Gone));
            Assert.Equal(HomeDisableStateEnum.Enabled, state.HomeDisableState);
            try
            {
                // Both instruments charge at once, the case in which the overlay is expected.
                instruments.ForEach(hi => hi.SetBatteryChargerState(HIBatteryChargingState.Charging));
                Assert.True(RunningApp.PumpUntil(() => overlay.Visibility == ViewStates.Visible));
                Assert.Equal(HomeDisableStateEnum.DisabledBatteriesCharging, state.HomeDisableState);
                Assert.Equal("HomeBatteryChargeTitle", overlay.ChargingTitle.Text);
            }
            finally
            {
                // Each instrument gets back its saved charging state by its position in the list.
                instruments.ForEach(hi => hi.SetBatteryChargerState(outOfCharger[instruments.IndexOf(hi)]));
                // Goes through Connecting and then Connected; the overlay check after the finally
                // waits on this reconnect.
                instruments.ForEach(hi => hi.SetState(HearingInstrumentState.Connecting));
                instruments.ForEach(hi => hi.SetState(HearingInstrumentState.Connected));
            }
            // After the finally, so this runs only when the try body passed.
            Assert.True(RunningApp.PumpUntil(() => overlay.Visibility == ViewStates.Gone));
            Assert.Equal(HomeDisableStateEnum.Enabled, state.HomeDisableState);
        }

        /// <summary>
        /// The status tab names each side and shows its battery level, and the low-battery dialog
        /// once a battery is empty; a side that is lost shows its alert, whose tap tells which;
        /// "Show me how" opens the help pages on turning Bluetooth on.
        /// </summary>
        [Fact]
        public void TheStatusTabShowsEachSidesBatteryAndConnectionAndHowToTurnOnBluetooth()
        {
            Android.OS.Looper.PrepareMainLooper();
            var left = (HearingInstrument)model.CurrentHearingSystem.Left;
            var right = (HearingInstrument)model.CurrentHearingSystem.Right;
            Screen.Tap(Screen.Main.BottomMenu.ConnectivityTab);
            var status = Screen.Fragment<ConnectivityFragment>().View;
            try
            {
                Assert.Equal("ConnectivityLeftHITitle", status.FindViewById<TextView>(Resource.Id.connectivityStatusTextViewLeft).Text);
                var leftBattery = Screen.Find<MultiCircleView>(status.FindViewById(Resource.Id.connectivityChargingLeft));
                // The left battery starts full, at 100 percent.
                Assert.Equal(100, leftBattery.CurrentPrecentage);

                // Level 3 shows as 30 percent, so the circle shows ten times the level.
                left.SetBatteryLevel(3);
                Assert.True(RunningApp.PumpUntil(() => leftBattery.CurrentPrecentage == 30));
                // Level 1 raises the low-battery dialog, whose message names the left side.
                left.SetBatteryLevel(1);
                Assert.True(RunningApp.PumpUntil(() => Screen.DialogTitle() == "HomeBatteryLowTitle"));
                Assert.Equal("HomeBatteryLowTextLeft", Screen.Dialog().ViewModel.MessageViewModel.Text.Text);
                // Closed here so the next dialog-title poll cannot match this dialog.
                Screen.CloseDialog();

                // A disconnected right side shows its alert button, and tapping it names which
                // side was lost.
                right.SetState(HearingInstrumentState.Disconnected);
                Assert.True(RunningApp.PumpUntil(() => status.FindViewById(Resource.Id.alertButtonHiRight).Visibility == ViewStates.Visible));
                Screen.Tap(status.FindViewById(Resource.Id.alertButtonHiRight));
                Assert.True(RunningApp.PumpUntil(() => Screen.DialogTitle() == "ConnectivityInfoTitle"));
                Assert.Equal("ConnectivityInfoRightHILost", Screen.Dialog().ViewModel.MessageViewModel.Text.Text);
                Screen.CloseDialog();
            }
            finally
            {
                // By the mapping above, level 10 puts the left back at the 100 percent it started
                // from.
                left.SetBatteryLevel(10);
                right.SetState(HearingInstrumentState.Connected);
            }

            // "Show me how" shows only while Bluetooth is off on a physical device; this host is a virtual one.
            var showMeHow = status.FindViewById<TextView>(Resource.Id.connectivityShowMeHowButton);
            Assert.Equal("BluetoothShowHowToEnableButtonText", showMeHow.Text);
            // The box holding the button stays hidden on this host, so the command is run on the
            // view model instead of by a tap.
            Assert.Equal(ViewStates.Gone, status.FindViewById(Resource.Id.connectivityTurnOnBluetoothBox).Visibility);
            Screen.Fragment<ConnectivityFragment>().ViewModel.ShowMeHowCommand.Execute(null);
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is HelpViewPagerActivity));
            // The view model is kept so its help item can still be read after the help activity
            // has closed.
            var help = (HelpViewPagerViewModel)((IMvxView)ActivityThread.Activities.Last()).ViewModel;
            // Taps the header's only button, which leaves help back to MainActivity.
            ShownButtons.Tap(help.HeaderVM.ButtonList.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is MainActivity));
            Assert.Equal("HelpBluetoothTurnOnTitle", help.Group.HelpItems.Single().Title.Text.Text);
            // Returns to Home so later tests start there.
            Screen.Tap(Screen.Main.BottomMenu.HomeTab);
        }
    }
}
