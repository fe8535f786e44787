using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using CyveZo.App.Model;
using Gandalf.Droid.Areas.Home;
using Gandalf.Droid.Areas.Home.Sliders;
using Gandalf.Home;
using Gandalf.Managers;
using Gandalf.Managers.VolumeManager;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>Home's volume sliders and mute buttons on the demo instruments.</summary>
    [Collection(nameof(RunningApp))]
    public class VolumeAndMuteTests
    {
        private static IEnumerable<T> Views<T>(View view) where T : View
        {
            if (view is T found) yield return found;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var child in Views<T>(group.GetChildAt(i))) yield return child;
        }

        [Fact]
        public void HomesVolumeSlidersAndMuteButtonsSetAndMuteBothDemoInstruments()
        {
            // The test drives the app from its main thread, so the app's async handlers run on the main loop.
            Android.OS.Looper.PrepareMainLooper();
            var system = Mvx.IoCProvider.Resolve<IHearingModel>().CurrentHearingSystem;
            var programs = Mvx.IoCProvider.Resolve<IProgramManager>();
            var home = ((AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last()).SupportFragmentManager.Fragments.OfType<HomeFragment>().Single();
            var pair = Views<VolumeSliderPairView>(home.View).Single();
            var pairModel = (VolumeSliderPairViewModel)pair.DataContext;
            View ById(string name) => pair.FindViewById<View>(pair.Resources.GetIdentifier(name, "id", pair.Context.PackageName));

            // Split, the pair shows a slider and a mute button per side (left below, right above);
            // joined, the lower ones set both sides.
            var shown = new List<(View Slider, View Mute)> { (ById("coneSliderControlBottom"), ById("imgSmallMutedButton")) };
            if (pairModel.IsSplit) shown.Add((ById("coneSliderControlTop"), ById("imgSmallMutedButtonNew")));
            var before = system.Instruments.Select(hi => hi.MicrophoneVolume.CurrentVolume).ToList();
            var card = programs.AvailableProgramDefinitions.Single(programs.IsProgramInformationSelected);
            try
            {
                // The home screen's loader over it while the instruments connect fades out first.
                Assert.True(RunningApp.PumpUntil(() => Views<HomeDisableStateView>(home.View).Single().Visibility == ViewStates.Gone));
                foreach (var side in shown) Screen.Tap(side.Slider, 0.8f);
                Assert.True(RunningApp.PumpUntil(() => system.Instruments.All(hi => hi.MicrophoneVolume.CurrentVolume > 200)));
                var level = system.Left.MicrophoneVolume.CurrentVolume;
                Assert.Equal(level, system.Right.MicrophoneVolume.CurrentVolume);
                Assert.True(pairModel.BottomSlider.Slider.Value > 0.75f);

                // Muting keeps the level; the program's card counts as muted (it offers to unmute).
                foreach (var side in shown) Screen.Tap(side.Mute);
                Assert.All(system.Instruments, hi => Assert.Equal(new Volume(level, true), hi.MicrophoneVolume));
                Assert.True(pair.IsMutedBottom);
                Assert.True(programs.IsMuted(card));

                foreach (var side in shown) Screen.Tap(side.Mute);
                Assert.All(system.Instruments, hi => Assert.Equal(new Volume(level), hi.MicrophoneVolume));
                Assert.False(pair.IsMutedBottom);
                Assert.False(programs.IsMuted(card));
            }
            finally
            {
                var volumes = Mvx.IoCProvider.Resolve<IVolumeManager>();
                volumes.SetMicrophoneVolume(VolumeSide.Left, before[0]);
                volumes.SetMicrophoneVolume(VolumeSide.Right, before[1]);
            }
        }
    }
}
