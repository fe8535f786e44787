using System;
using System.Linq;
using Android.Bluetooth.LE;
using CyveZo.App.Model;
using CyveZo.App.Model.Auracast.Manager;
using Gandalf.Accessory.Dialogs;
using Gandalf.Droid.Areas.Home;
using Gandalf.Droid.Areas.Home.AudioStreamOverAir;
using Gandalf.Droid.Areas.Home.Sliders;
using Gandalf.Droid.Shared.HorizontalSlider;
using Gandalf.Home;
using Gandalf.ViewModels.Home.AudioStreamOverAir;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>Home's streamer bar: a demo accessory streams and stops; a broadcast found on the air streams.</summary>
    [Collection(nameof(RunningApp))]
    public class StreamingTests
    {
        private static IHearingSystem System => Mvx.IoCProvider.Resolve<IHearingModel>().CurrentHearingSystem;

        private static AudioStreamsDroidView Streams => Screen.Find<AudioStreamsDroidView>(Screen.Fragment<HomeFragment>().View);

        /// <summary>The bar showing the streamer (the list's rows come before the main bar).</summary>
        private static void Tap(StreamerBarViewModel streamer)
        {
            Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(1.1)); // taps closer than a second apart are dropped
            Screen.All<StreamerBarDroidControl>(Streams).Last(b => b.DataContext == streamer).PerformClick();
        }

        [Fact]
        public void ADemoStreamerStreamsFromHomeWithItsVolumeAndStopsOnASecondTap()
        {
            Android.OS.Looper.PrepareMainLooper();
            var bar = (AudioStreamsViewModel)Streams.DataContext;
            try
            {
                // The listed accessory is tapped: it becomes the main bar and plays on both instruments.
                var accessory = bar.StreamerList.First();
                Tap(accessory);
                Assert.True(RunningApp.PumpUntil(() => bar.MainStreamer == accessory && accessory.IsPlaying));
                Assert.All(System.Instruments, hi => Assert.Equal(accessory.SlotIndex, hi.CurrentStreamSourceSlotIndex));

                // The streamed audio's sliders set the instruments' streamed volume.
                var pair = Screen.Find<StreamerSliderPairView>(Screen.Fragment<HomeFragment>().View);
                foreach (var slider in Screen.All<HorizontalAnimSlider>(pair).Where(s => s.IsShown))
                    HomeScreen.Touch(slider, slider.Width * 0.8f, slider.Height / 2f);
                Assert.True(RunningApp.PumpUntil(() => System.Instruments.All(hi => hi.DeviceVolume.CurrentVolume > 200)));
                Assert.True(((DeviceSliderPairViewModel)pair.DataContext).BottomSlider.Slider.Value > 0.75f);

                Tap(accessory);
                Assert.True(RunningApp.PumpUntil(() => !accessory.IsPlaying));
                Assert.All(System.Instruments, hi => Assert.Equal(StreamStatusType.None, hi.StreamStatusType));
            }
            finally
            {
                if (bar.MainStreamer?.IsPlaying == true) Tap(bar.MainStreamer);
                HomeScreen.BackToMain();
            }
        }

        [Fact]
        public void ABroadcastOnTheAirIsFoundAndStreamsAnEncryptedOneOnlyWithItsPassword()
        {
            using var paired = new PairedDemoInstruments();
            Gandalf.Classes.DemoModeHelper.SetDemoMode(false);
            var auracast = Mvx.IoCProvider.Resolve<IAuracastManager>();
            BluetoothLeScanner.PutBroadcastOnAir("12:34:56:78:9A:01", "Gate 12");
            BluetoothLeScanner.PutBroadcastOnAir("12:34:56:78:9A:02", "Cinema", "secret12");
            try
            {
                var bar = (AudioStreamsViewModel)Streams.DataContext;
                StreamerBarViewModel Listed(string name)
                {
                    Assert.True(RunningApp.PumpUntil(() => bar.StreamerList.Any(s => s.Title.Text.Text == name)), $"{name} not listed");
                    return bar.StreamerList.First(s => s.Title.Text.Text == name);
                }

                // The main bar offers to find broadcasts; the first time it explains them, and its Search button scans.
                Assert.True(RunningApp.PumpUntil(() => bar.MainStreamer != null));
                Tap(bar.MainStreamer);
                HomeScreen.DialogShown().Buttons.Last().Click.Execute(null);
                Tap(Listed("Gate 12"));
                Assert.True(RunningApp.PumpUntil(() => bar.MainStreamer?.Title.Text.Text == "Gate 12" && bar.MainStreamer.IsPlaying));
                Assert.Equal("Gate 12", auracast.ActiveStream.Name);
                Assert.All(System.Instruments, hi => Assert.Equal(AuracastManager.AuracastSlotIndex, hi.CurrentStreamSourceSlotIndex));

                // The encrypted one asks for its password; a wrong one is refused (asked again), the right one streams.
                Tap(bar.MainStreamer);
                Assert.True(RunningApp.PumpUntil(() => !bar.MainStreamer.IsPlaying));
                Tap(bar.MainStreamer); // the search again, from the header now the bar holds a broadcast
                var cinema = Listed("Cinema");
                Tap(cinema);
                foreach (var (password, wrong) in new[] { ("wrong123", false), ("secret12", true) })
                {
                    var dialog = (EnterAuracastPasswordViewModel)Screen.Shown<Gandalf.Droid.Areas.Accessory.Dialogs.EnterAuracastPasswordFragment>().ViewModel;
                    Assert.Equal(wrong ? "ACCSettingsAuracastWrongPW" : "ACCSettingsAuracastEnterPW", dialog.Title.Text.Text);
                    dialog.Password = password;
                    dialog.PrimaryAction.Click.Execute(null);
                    Assert.True(RunningApp.PumpUntil(() => !Screen.Shown<Gandalf.Droid.Areas.Accessory.Dialogs.EnterAuracastPasswordFragment>().IsAdded || Screen.Shown<Gandalf.Droid.Areas.Accessory.Dialogs.EnterAuracastPasswordFragment>().ViewModel != dialog));
                }
                Assert.True(RunningApp.PumpUntil(() => bar.MainStreamer == cinema && cinema.IsPlaying));
                Assert.Equal("Cinema", auracast.ActiveStream.Name);
            }
            finally
            {
                BluetoothLeScanner.TakeOffAir("12:34:56:78:9A:01");
                BluetoothLeScanner.TakeOffAir("12:34:56:78:9A:02");
                auracast.StopStreaming().Wait();
                HomeScreen.BackToMain();
            }
        }
    }
}
