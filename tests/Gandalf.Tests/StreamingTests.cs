using System;
using System.Linq;
using CyveZo.App.Model;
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
    /// <summary>Home's streamer bar: a demo accessory streams, with its volume, and stops.</summary>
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
    }
}
