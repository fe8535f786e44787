using System;
using System.Linq;
using Android.Bluetooth.LE;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.Model;
using Gandalf.Accessory.Demo;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Droid.Areas.Accessory.Dialogs;
using Gandalf.Droid.Areas.Accessory.Settings.Page;
using Gandalf.Droid.Areas.Personal;
using Gandalf.Droid.Shared.Extensions;
using Gandalf.Droid.Shared.ViewControls.MenuList;
using Gandalf.ViewModels;
using Gandalf.ViewModels.SettingsItem;
using MvvmCross;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class AccessoryTests
    {
        private static IAccessoryManager Accessories => Mvx.IoCProvider.Resolve<IAccessoryManager>();

        /// <summary>The paired demo accessories again, as the demo configuration has them (one paired outside demo mode is forgotten).</summary>
        private static void RestoreDemoAccessories()
        {
            var demo = Mvx.IoCProvider.Resolve<IDemoAccessoryManager>();
            foreach (var device in Accessories.StoredDevices().ToList())
            {
                demo.RemoveHiStreamSource(device);
                if (!device.IsDemoDevice)
                    Accessories.DeleteDevice(device.UUID, false);
            }
            demo.InitDemoDevices();
        }

        private static T Fragment<T>() where T : AndroidX.Fragment.App.Fragment =>
            RunningApp.PumpUntil(() => Top<T>() != null) ? Top<T>() : throw new Xunit.Sdk.XunitException($"no {typeof(T).Name}");

        private static T Top<T>() => ((AndroidX.Fragment.App.FragmentActivity)ShownScreen.Top).SupportFragmentManager.Fragments.OfType<T>().LastOrDefault();

        private static string[] PersonalAccessories()
        {
            Screen.Tap(Screen.Main.BottomMenu.PersonalTab);
            Screen.Main.ViewModel.Personal.UpdateMenu(); // demo accessories given back after a test outside demo mode
            return Screen.Fragment<PersonalFragment>().ViewModel.Menu.Groups.SelectMany(g => g.Items).Where(i => i.Text?.UITestID == null).Select(i => i.Text.Text).ToArray();
        }

        private static AccessorySettingsFragment OpenSettings(string name)
        {
            PersonalAccessories();
            TapRow(Screen.Fragment<PersonalFragment>().View, name);
            return Fragment<AccessorySettingsFragment>();
        }

        /// <summary>
        /// The user leaves the settings page by its back arrow, and goes on once its flow has ended (the flow's
        /// stop ends on the next look at the shown screen, up to 100 ms after the page closed).
        /// </summary>
        private static void LeaveSettings(AccessorySettingsFragment page)
        {
            Screen.Tap(page.View, page.ViewModel.LeftNavigationBarAction);
            Assert.True(RunningApp.PumpUntil(() => ShownScreen.Top is Droid.MainActivity && Mvx.IoCProvider.Resolve<IAccessorySettingsManager>().FlowNavigationManager == null));
        }

        /// <summary>The user taps the list row that shows the text.</summary>
        internal static void TapRow(View screen, string text)
        {
            View row = null;
            Assert.True(RunningApp.PumpUntil(() => (row = Views.Find<TextView>(screen).FirstOrDefault(t => t.Text == text)) != null), $"no row {text}");
            while (!(row.Parent is AndroidX.RecyclerView.Widget.RecyclerView))
                row = (View)row.Parent;
            Screen.Tap(row);
        }

        /// <summary>
        /// In demo mode, More's "pair new accessory" pairs the TV streamer the search finds (the
        /// demo configuration's unpaired one): it is stored, streams on the instruments' next free
        /// program slot and is listed on the Personal tab; with the unpaired microphone paired as well,
        /// a drag on Personal's list brings its last row above the tab bar.
        /// </summary>
        [Fact]
        public void PairingATvStreamerFromMoreStoresItAndPutsItOnTheInstruments()
        {
            Android.OS.Looper.PrepareMainLooper();
            try
            {
                PairATvStreamerFromMore();
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("AccPairedSuccess")));
                ShownScreen.Tap("ConnectivityButtonOK");
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Top is Droid.MainActivity && Mvx.IoCProvider.Resolve<IAccessoryPairingManager>().FlowNavigationManager == null)); // its flow has ended

                var streamer = Accessories.StoredDevices().Single(d => d.Name == "AccDemoBedroomStreamerBar");
                Assert.Equal(AccessoryType.TVStreamer3, streamer.AccessoryType);
                Assert.All(Mvx.IoCProvider.Resolve<IHearingModel>().CurrentHearingSystem.Instruments,
                    hi => Assert.Contains(hi.StreamSources, s => s.Name == streamer.Name && s.BondedSerialNumber.SequenceEqual(streamer.AdvertisementPackage.Serialnumber)));
                Assert.Contains("AccDemoBedroomStreamerBar", PersonalAccessories());

                PairFromMore("AccPairMic4", "AccTurnOnMic4");
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("AccPairedSuccess")));
                ShownScreen.Tap("ConnectivityButtonOK");
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Top is Droid.MainActivity));
                Assert.Contains("AccDemoTeacherMic", PersonalAccessories());
                var menu = Screen.Fragment<PersonalFragment>().View.FindViewById<MenuListLayout>(Droid.Resource.Id.menu);
                Assert.True(RunningApp.PumpUntil(() => menu.ChildCount > 0 && !menu.IsLayoutRequested));
                HomeScreen.Swipe(menu, menu.Width / 2f, menu.Height * 0.8f, 0, -menu.Height / 2f); // four accessories: the rows run past the page
                Assert.True(RunningApp.PumpUntil(() => Views.Above(menu.GetChildAt(menu.ChildCount - 1), Screen.Main.BottomMenu)), "Personal's last row lies under the tab bar");
            }
            finally
            {
                HomeScreen.BackToMain();
                RestoreDemoAccessories();
            }
        }

        /// <summary>More, "pair new accessory": the user picks the TV streamer, searches, and pairs the one found.</summary>
        internal static void PairATvStreamerFromMore() => PairFromMore("AccPairTVStreamer3", "AccTurnOnTV4");

        /// <summary>More, "pair new accessory": the user picks the accessory type, sees its first step, searches, and pairs the one found.</summary>
        private static void PairFromMore(string type, string step)
        {
            Screen.Tap(Screen.Main.BottomMenu.MoreTab);
            Screen.TapMenuItem<Droid.Areas.More.MoreFragment>(Screen.Main, "MorePairNewACC");
            Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows(type + "Txt")));
            TapRow(ShownScreen.Top.Window.DecorView, type);
            Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("CompatibilityButtonSearch")));
            Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows(step) && Views.Find<TextView>(ShownScreen.Top.Window.DecorView).Single(t => t.Text == step).Height > 0)); // its steps
            ShownScreen.Tap("CompatibilityButtonSearch");
            Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("PairAccHeader")));
            ShownScreen.Tap("ConnectivityButtonOK");
        }

        /// <summary>
        /// Outside demo mode, a paired TV streamer's settings page shows its broadcast-code row (header and code): the user
        /// taps the row's edit icon, enters a new code in the dialog and saves it; the accessory holds the new code, pairs
        /// again with the instruments, and its row then shows the new code.
        /// </summary>
        [Fact]
        public void TheBroadcastCodeIsChangedOnItsSettingsRow()
        {
            const string address = "C0:FF:EE:00:00:08";
            var serial = new byte[] { 8, 6, 5, 4, 3 };
            try
            {
                using var paired = new PairedDemoInstruments();
                try
                {
                    BluetoothLeScanner.PutAccessoryOnAir(address, "Den TV", (int)AccessoryType.TVStreamer3, serial, new Version(1, 1, 0), 80);
                    PairATvStreamerFromMore();
                    BondAndFinishPairing(paired, serial);

                    var page = OpenSettings("Den TV");
                    Assert.True(RunningApp.PumpUntil(() => Shows(PasswordRow(page), "ACCSettingsAuracastPW")));
                    var row = PasswordRow(page);
                    var edit = row.FindViewById<ImageView>(Droid.Resource.Id.changeAurPasswordButton);
                    Assert.Equal(((View)edit.Parent).Height, edit.Top + edit.Bottom); // centred in its row
                    Assert.Equal(page.ViewModel.Items.OfType<AuracastPasswordSettingsItemViewModel>().Single().CurrentEditIconTintColor.ToAndroidColor(), ((PorterDuffColorFilter)edit.ColorFilter).Color);
                    Screen.Tap(edit);
                    Views.Find<EditText>(Fragment<AccessoryAuracastPasswordEditFragment>().View).Single().Text = "Den1234";
                    ShownScreen.Tap("ConsentPopupButtonOK");
                    Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("ACCPopupSavePasswordBody")));
                    ShownScreen.Tap("FavoriteDetailsButtonSave");
                    Assert.True(RunningApp.PumpUntil(() => Accessories.StoredDevices().Single(d => d.Name == "Den TV").SettingsCache.BroadcastCode == "Den1234"));

                    // The accessory's bond with the instruments was removed: it is paired again.
                    BondAndFinishPairing(paired, serial);
                    page = OpenSettings("Den TV");
                    Assert.True(RunningApp.PumpUntil(() => Shows(PasswordRow(page), "ACCSettingsAuracastPW") && Shows(PasswordRow(page), "Den1234")));
                    LeaveSettings(page);
                }
                finally
                {
                    HomeScreen.BackToMain();
                    BluetoothLeScanner.TakeOffAir(address);
                }
            }
            finally
            {
                RestoreDemoAccessories();
            }
        }

        /// <summary>The settings page's broadcast-code row, once laid out.</summary>
        private static View PasswordRow(AccessorySettingsFragment page)
        {
            View row = null;
            Assert.True(RunningApp.PumpUntil(() => (row = page.View.FindViewById(Droid.Resource.Id.changeAurPasswordButton)?.Parent as View) != null));
            while (!(row.Parent is ListView))
                row = (View)row.Parent;
            return row;
        }

        /// <summary>Whether the view shows the text, with a height.</summary>
        private static bool Shows(View view, string text) => Views.Find<TextView>(view).Any(t => t.Text == text && t.Height > 0);

        /// <summary>The user presses the accessory's button (it bonds with the instruments), then Done and OK on the pairing pages.</summary>
        internal static void BondAndFinishPairing(PairedDemoInstruments paired, byte[] serial)
        {
            Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("ProgOverviewButtonDone")));
            foreach (var instrument in paired.HearingModel.CurrentHearingSystem.GetConnectedHearingInstruments())
                instrument.StreamSources.Add(new StreamSource { Name = "Den TV", ProgramSlot = 7, BondedSerialNumber = serial, IsAvailable = true, Category = ProgramCategory.AccTip });
            ShownScreen.Tap("ProgOverviewButtonDone");
            Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("AccPairedSuccess")));
            ShownScreen.Tap("ConnectivityButtonOK");
            Assert.True(RunningApp.PumpUntil(() => ShownScreen.Top is Droid.MainActivity));
        }

        /// <summary>
        /// An accessory's settings page (Personal, the demo TV streamer) shows its rows, and its
        /// stereo switch changes the accessory; a vertical drag begun on its delay slider leaves the
        /// delay, a tap on it sets the delay there, and a drag along it whose finger drifts down
        /// sets the delay where the finger ended; the edit dialog's Cancel closes it; a rename
        /// closes its dialogs, names the page and the Personal row, and the page can be left; a
        /// removal closes the page and the accessory is gone.
        /// </summary>
        [Fact]
        public void AccessorySettingsChangeRenameAndRemoveTheAccessory()
        {
            Android.OS.Looper.PrepareMainLooper();
            try
            {
                var page = OpenSettings("AccDemoLivingRoomTV");
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("ACCSettingsStereoTitle")));
                Assert.True(RunningApp.PumpUntil(() => Views.Find<TextView>(page.View).Count(t => t.Text.Contains("Delay") && t.Height > 0) == 4)); // the delay row's title, slider labels and text, once laid out
                var stereo = page.ViewModel.Parameter.Device.SettingsCache.StereoEnabled;
                var stereoRow = Views.Find<Droid.Shared.ViewControls.SettingsItemControl>(page.View).Single(r => Views.Texts(r).Contains("ACCSettingsStereoTitle"));
                Screen.Tap(Views.Find<Droid.Shared.ViewControls.SwitchControl.SwitchControl>(stereoRow).Single());
                Assert.True(RunningApp.PumpUntil(() => Accessories.StoredDevices().Single(d => d.Name == "AccDemoLivingRoomTV").SettingsCache.StereoEnabled == !stereo));

                var delay = Views.Find<Droid.Shared.ViewControls.SettingsItemControl>(page.View).Single(r => Views.Texts(r).Contains("ACCSettingsDelayTitle"));
                var slider = Views.Find<Droid.Shared.ViewControls.SliderControl.SeekBarControl>(delay).Single();
                int Delay() => Accessories.StoredDevices().Single(d => d.Name == "AccDemoLivingRoomTV").SettingsCache.SoundDelay.Value;
                float At(float part) => 500 * (part * slider.Width - slider.PaddingLeft) / (slider.Width - slider.PaddingLeft - slider.PaddingRight); // the delay under a finger at that part of the slider
                var before = Delay();
                HomeScreen.Swipe(slider, 0.88f * slider.Width, slider.Height / 2f, 0, 96); // a straight scroll begun on the slider is the list's
                Android.OS.Looper.PumpMainLoop(System.TimeSpan.FromSeconds(1));
                Assert.Equal(before, Delay());
                HomeScreen.Touch(slider, 0.8f * slider.Width, slider.Height / 2f); // a tap sets the value under the finger
                Assert.True(RunningApp.PumpUntil(() => Math.Abs(Delay() - At(0.8f)) <= 10), $"the tap set {Delay()}");
                HomeScreen.Swipe(slider, 0.25f * slider.Width, slider.Height / 2f, 0.35f * slider.Width, 48); // the finger drifts down past the touch slop
                var ended = At(0.6f);
                Assert.True(RunningApp.PumpUntil(() => Math.Abs(Delay() - ended) <= 10), $"the delay is not {ended}");

                Screen.Tap(page.View, page.ViewModel.RightNavigationBarAction);
                Fragment<AccessoryEditDialogFragment>();
                ShownScreen.Tap("CompatibilityButtonCancel");
                Assert.True(RunningApp.PumpUntil(() => Top<AccessoryEditDialogFragment>() == null));

                Screen.Tap(page.View, page.ViewModel.RightNavigationBarAction);
                Fragment<AccessoryEditDialogFragment>();
                ShownScreen.Tap("EditProgramLabelRename");
                Views.Find<EditText>(Fragment<AccessoryRenameDialogFragment>().View).Single().Text = "Kitchen TV";
                ShownScreen.Tap("EditProgramLabelRename");
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("Kitchen TV") && Top<AccessoryRenameDialogFragment>() == null && Top<AccessoryEditDialogFragment>() == null));
                LeaveSettings(page);
                Assert.Contains("Kitchen TV", PersonalAccessories());

                page = OpenSettings("Kitchen TV");
                Screen.Tap(page.View, page.ViewModel.RightNavigationBarAction);
                Fragment<AccessoryEditDialogFragment>();
                ShownScreen.Tap("ACCButtonRemoveACC");
                Fragment<AccessoryDeleteDialogFragment>();
                ShownScreen.Tap("ACCPopupDeleteAction");
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Top is Droid.MainActivity));
                Assert.DoesNotContain(Accessories.StoredDevices(), d => d.Name == "Kitchen TV");
                Assert.Equal(new[] { "AccDemoPartnerMic" }, PersonalAccessories());
            }
            finally
            {
                HomeScreen.BackToMain();
                RestoreDemoAccessories();
            }
        }
    }
}
