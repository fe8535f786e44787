using System;
using System.Linq;
using Android.App;
using Android.Bluetooth.LE;
using Android.Views;
using Android.Widget;
using CyveZo.App.Model;
using CyveZo.App.Model.Auracast.Manager;
using Gandalf.Droid;
using Gandalf.Droid.Areas.Accessory.Dialogs;
using Gandalf.Droid.Areas.Home;
using Gandalf.Droid.Areas.Home.AudioStreamOverAir;
using Gandalf.Droid.Areas.Home.Sliders;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Home;
using Gandalf.ViewModels.Home.AudioStreamOverAir;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>Home's streamer bar: a demo accessory streams, with its volume (joined and split) and mute, and stops; outside demo mode a broadcast found on the air streams, an encrypted one with its password.</summary>
    [Collection(nameof(RunningApp))]
    public class StreamingTests
    {
        private static IHearingSystem System => Mvx.IoCProvider.Resolve<IHearingModel>().CurrentHearingSystem;

        private static AudioStreamsDroidView Streams => Screen.Find<AudioStreamsDroidView>(Screen.Fragment<HomeFragment>().View);

        /// <summary>The bar showing the streamer (the list's rows come before the main bar); a listed one is tapped once the
        /// header's left label has opened the list.</summary>
        private static void Tap(StreamerBarViewModel streamer)
        {
            var bars = (AudioStreamsViewModel)Streams.DataContext;
            Assert.True(RunningApp.PumpUntil(() => Screen.Find<HomeDisableStateView>(Screen.Fragment<HomeFragment>().View).Visibility == ViewStates.Gone)); // home's loader fades out after the start
            if (bars.MainStreamer != streamer && !bars.StreamerListOpen)
            {
                Screen.Tap(Screen.All<LabelControl>(Streams).First(l => l.DataContext == bars.HeaderLeftLabel));
                Assert.True(RunningApp.PumpUntil(() => bars.StreamerListOpen));
            }
            Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(1.1)); // taps closer than a second apart are dropped; the list opens
            Screen.Tap(Screen.All<StreamerBarDroidControl>(Streams).Last(b => b.DataContext == streamer));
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

                // Joined, the streamed audio's one slider shown sets both instruments' streamed volume.
                var pair = Screen.Find<StreamerSliderPairView>(Screen.Fragment<HomeFragment>().View);
                var sides = new[] { Resource.Id.merge_streamer_sliders_two__streamer_bottom, Resource.Id.merge_streamer_sliders_two__streamer_top }.Select(pair.FindViewById<View>).ToList();
                Assert.Equal(0, pair.FindViewById<View>(Resource.Id.merge_streamer_sliders_two__InformativeFirstSlider).Alpha); // the top one is faded out
                Screen.Tap(sides[0], 0.8f);
                Assert.True(RunningApp.PumpUntil(() => System.Instruments.All(hi => hi.DeviceVolume.CurrentVolume > 200)));
                var model = (DeviceSliderPairViewModel)pair.DataContext;
                Assert.True(model.BottomSlider.Slider.Value > 0.75f);

                // Its mute button mutes both and unmutes them at their level; split, each side's slider sets its instrument (left below).
                var level = System.Left.DeviceVolume.CurrentVolume;
                foreach (var muted in new[] { true, false })
                {
                    Screen.Tap(pair.FindViewById<View>(Resource.Id.merge_streamer_two__muted_Bottom_ImageView));
                    Assert.All(System.Instruments, hi => Assert.Equal(new Volume(level, muted), hi.DeviceVolume));
                    Assert.Equal(muted, pair.IsMutedBottom);
                }
                Screen.Tap(pair.FindViewById<View>(Resource.Id.merge_streamer_sliders_two__splitButton));
                Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(1)); // the split's animation
                Screen.Tap(sides[0], 0.3f);
                Screen.Tap(sides[1], 0.9f);
                Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(2));
                Assert.True(model.IsSplit);
                Assert.True(System.Left.DeviceVolume.CurrentVolume < 100 && System.Right.DeviceVolume.CurrentVolume > 200);

                // The microphone pair, named while the stream plays: split, its right slider (above) sets the right instrument
                // alone; joined again, its lower slider's row (slider and mute) is as high as before.
                var mic = Screen.Find<VolumeSliderPairView>(Screen.Fragment<HomeFragment>().View);
                var row = (View)mic.FindViewById<View>(Resource.Id.coneSliderControlBottom).Parent;
                var (height, left, right) = (row.Height, System.Left.MicrophoneVolume.CurrentVolume, System.Right.MicrophoneVolume.CurrentVolume);
                Screen.Tap(mic.FindViewById<View>(Resource.Id.imgSplitButton));
                Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(1));
                Screen.Tap(mic.FindViewById<View>(Resource.Id.coneSliderControlTop), 0.9f);
                Assert.True(RunningApp.PumpUntil(() => System.Right.MicrophoneVolume.CurrentVolume != right));
                Assert.Equal(left, System.Left.MicrophoneVolume.CurrentVolume);
                Screen.Tap(mic.FindViewById<View>(Resource.Id.imgSplitButton));
                Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(1));
                Assert.Equal(height, row.Height);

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

        /// <summary>While a demo streamer plays, the instruments turn to a broadcast that no bar lists: the main bar stays as it is.</summary>
        [Fact]
        public void TheMainBarStaysWhenTheInstrumentsTurnToABroadcastThatIsNotListed()
        {
            Android.OS.Looper.PrepareMainLooper();
            var bar = (AudioStreamsViewModel)Streams.DataContext;
            var accessory = bar.StreamerList.First();
            try
            {
                Tap(accessory);
                Assert.True(RunningApp.PumpUntil(() => bar.MainStreamer == accessory && accessory.IsPlaying));
                foreach (HearingInstrument hi in System.Instruments) hi.SetExternalStream(AuracastManager.AuracastSlotIndex, HIMixInState.StreamerMixIn);
                Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(1));
                Assert.Same(accessory, bar.MainStreamer);
            }
            finally
            {
                foreach (HearingInstrument hi in System.Instruments) hi.SetExternalStream(-1, HIMixInState.None);
                if (bar.MainStreamer?.IsPlaying == true) Tap(bar.MainStreamer);
                HomeScreen.BackToMain();
            }
        }

        /// <summary>The user closes the app's screens and opens it again from the launcher: a main screen built for the hearing system in use.</summary>
        private static void Reopen()
        {
            var closed = ActivityThread.Activities;
            foreach (var screen in closed) screen.Finish();
            ActivityThread.StartLauncherActivity(typeof(Gandalf.Droid.GandalfApplication).Assembly);
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.LastOrDefault() is Gandalf.Droid.MainActivity main && !closed.Contains(main)));
            RunningApp.AnswerStartNotices();
        }

        [Fact]
        public void ABroadcastOnTheAirIsFoundAndStreamsAnEncryptedOneOnlyWithItsPassword()
        {
            var paired = new PairedDemoInstruments();
            var auracast = Mvx.IoCProvider.Resolve<IAuracastManager>();
            BluetoothLeScanner.PutBroadcastOnAir("12:34:56:78:9A:01", "Gate 12");
            BluetoothLeScanner.PutBroadcastOnAir("12:34:56:78:9A:02", "Cinema", "secret12");
            try
            {
                var bar = (AudioStreamsViewModel)Streams.DataContext;
                StreamerBarViewModel Listed(string name) => RunningApp.PumpUntil(() => bar.StreamerList.Any(s => s.Title.Text.Text == name))
                    ? bar.StreamerList.First(s => s.Title.Text.Text == name) : throw new Xunit.Sdk.XunitException($"{name} not listed");

                // The main bar offers to find broadcasts; the first time it explains them, and its Search button scans.
                Assert.True(RunningApp.PumpUntil(() => bar.MainStreamer?.Title.Text.Text == "StreamingBarFindBroadcast"));
                Tap(bar.MainStreamer);
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("AuracastInfoDialogBody")));
                ShownScreen.Tap("CompatibilityButtonSearch");
                Tap(Listed("Gate 12"));
                Assert.True(RunningApp.PumpUntil(() => bar.MainStreamer?.Title?.Text.Text == "Gate 12" && bar.MainStreamer.IsPlaying));
                Assert.Equal("Gate 12", auracast.ActiveStream.Name);
                Assert.All(System.Instruments, hi => Assert.Equal(AuracastManager.AuracastSlotIndex, hi.CurrentStreamSourceSlotIndex));

                // Stopped, and searched again from the header: the encrypted one asks for its password, refuses a wrong one and streams with the right one.
                Tap(bar.MainStreamer);
                Assert.True(RunningApp.PumpUntil(() => !bar.MainStreamer.IsPlaying && auracast.ActiveStream == null));
                Screen.Tap(Screen.All<LabelControl>(Streams).Single(l => l.Text == "CompatibilityButtonSearch"));
                var cinema = Listed("Cinema");
                Tap(cinema);
                foreach (var (password, asked) in new[] { ("wrong123", "ACCSettingsAuracastEnterPW"), ("secret12", "ACCSettingsAuracastWrongPW") })
                {
                    Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows(asked)), $"{asked} not shown");
                    Assert.Null(auracast.ActiveStream);
                    Views.Find<EditText>(Screen.Shown<EnterAuracastPasswordFragment>().View).Single().Text = password;
                    Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(1.1)); // the user types it
                    ShownScreen.Tap("ConsentPopupButtonOK");
                }
                Assert.True(RunningApp.PumpUntil(() => bar.MainStreamer == cinema && cinema.IsPlaying));
                Assert.Equal("Cinema", auracast.ActiveStream.Name);
            }
            finally
            {
                BluetoothLeScanner.TakeOffAir("12:34:56:78:9A:01");
                BluetoothLeScanner.TakeOffAir("12:34:56:78:9A:02");
                auracast.StopStreaming().Wait();
                paired.Dispose();
                Reopen(); // a main screen built in demo mode again, for the demo streamer job
            }
        }
    }
}
