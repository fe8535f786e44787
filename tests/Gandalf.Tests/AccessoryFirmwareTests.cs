/*
 * Drives the running app end to end: it puts a TV streamer with firmware 1.0.0 on the air, pairs
 * and bonds it from the More tab, then waits for the badge on its Personal row and walks the
 * update screens until the stored accessory reports 1.1.0. Each tap is followed by
 * RunningApp.PumpUntil waiting for the next screen's text before the next tap. The accessory is
 * always taken off the air afterwards.
 */
using System;
using System.Linq;
using Android.Bluetooth.LE;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.Model;
using Gandalf.Droid.Areas.Personal;
using Gandalf.Droid.Shared.ViewControls.MenuList;
using Gandalf.ViewModels;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class AccessoryFirmwareTests
    {
        /// <summary>
        /// Outside demo mode, More's "pair new accessory" pairs the TV streamer on the air (firmware 1.0.0)
        /// and, once it has bonded with the instruments, the Personal tab badges it; its settings page
        /// offers the package's firmware 1.1.0, and the update runs intro, steps and progress to success:
        /// the accessory then runs 1.1.0.
        /// </summary>
        [Fact]
        public void AnAccessoryPairedOutsideDemoModeIsUpdatedToItsPackagesFirmware()
        {
            // The same address puts the accessory on the air and takes it off again in finally, so
            // both calls must use it.
            const string address = "C0:FF:EE:00:00:07";
            // The serial goes both into the advertisement and into BondAndFinishPairing, so the
            // two steps use the same value.
            var serial = new byte[] { 7, 6, 5, 4, 3 };
            // The using declaration disposes the paired instruments at the end of the method,
            // after the finally block has run.
            using var paired = new PairedDemoInstruments();
            try
            {
                // The advertised firmware is 1.0.0, below the package's 1.1.0, which is what the
                // install button further on depends on.
                BluetoothLeScanner.PutAccessoryOnAir(address, "Den TV", (int)AccessoryType.TVStreamer3, serial, new Version(1, 0, 0), 80);
                AccessoryTests.PairATvStreamerFromMore();
                AccessoryTests.BondAndFinishPairing(paired, serial);

                Screen.Tap(Screen.Main.BottomMenu.PersonalTab);
                var personal = Screen.Fragment<PersonalFragment>();
                // Single throws unless exactly one row across all menu groups has the text "Den
                // TV", and the cast fails if that row is not a command item.
                var item = (CommandMenuItemViewModel)personal.ViewModel.Menu.Groups.SelectMany(g => g.Items).Single(i => i.Text?.Text == "Den TV");
                Assert.True(RunningApp.PumpUntil(() => item.ShowBadge));
                AccessoryTests.TapRow(personal.View, "Den TV");
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("RemoteOptimizationRFUUpdateButtonInstall")));
                ShownScreen.Tap("RemoteOptimizationRFUUpdateButtonInstall");
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("EntryflowButtonContinue")));
                ShownScreen.Tap("EntryflowButtonContinue");
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("RFUInstructionButtonAcceptAndContinue")));
                ShownScreen.Tap("RFUInstructionButtonAcceptAndContinue");
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("RFUMessageInstallSuccessful")));
                // The success message alone is not trusted: the stored device is read back to
                // check the version it now reports.
                var accessory = Mvx.IoCProvider.Resolve<IAccessoryManager>().StoredDevices().Single(d => d.Name == "Den TV");
                Assert.Equal(new Version(1, 1, 0), accessory.AdvertisementPackage.AccessoryFirmwareVersion);
                ShownScreen.Tap("DialogClose");
                // After the dialog closes, the settings page must show again without the install
                // button, since the accessory now runs the package's firmware.
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("ACCSettingsStereoTitle") && !ShownScreen.Shows("RemoteOptimizationRFUUpdateButtonInstall")));
            }
            finally
            {
                // Runs even when an assertion fails, so the accessory does not stay on the air for
                // later tests in the RunningApp collection.
                BluetoothLeScanner.TakeOffAir(address);
            }
        }
    }
}
