using System.Linq;
using Android.Graphics.Drawables;
using Android.Views;
using CyveZo.App.Model;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.GainControl;
using Gandalf.Droid.Shared.ViewControls.SoundEnhancer;
using Gandalf.Droid.Shared.ViewControls.TSG;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>Fine tuning and the tinnitus sound generator, from the main screen of the demo instruments.</summary>
    [Collection(nameof(RunningApp))]
    public class FineTuningTests
    {
        private readonly IHearingSystem system = Mvx.IoCProvider.Resolve<IHearingModel>().CurrentHearingSystem;

        [Fact]
        public void AGainSliderAndASoundEnhancerSliderChangeBothInstrumentsAndResetBringsBackTheFittedProgram()
        {
            Android.OS.Looper.PrepareMainLooper();
            var found = HomeScreen.ProgramOnInstruments;
            try
            {
                HomeScreen.PressInstrumentsButton(ProgramIndex.P2);
                var fineTuning = HomeScreen.OpenFineTuning();

                // The bass slider's top is the most bass (its thumb's half reaches above its row; the finger touches what shows).
                var bass = fineTuning.View<View>("gain_control").Views<GainSliderControl>().First();
                Assert.True(RunningApp.PumpUntil(() => bass.Height > 0));
                // Held, the thumb shows its dB number above it, with a text size.
                var (window, x, y) = Screen.InWindow(bass);
                y += System.Math.Max(0, -bass.Top);
                window.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
                var level = (Android.Widget.TextView)((ViewGroup)bass.Parent).GetChildAt(0);
                Assert.True(RunningApp.PumpUntil(() => level.ScaleY == 1 && level.TextSize > 0 && level.Height > 0), $"'{level.Text}' {level.TextSize} px, {level.Height} px high");
                window.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Up, x, y, 0));
                Assert.All(system.Instruments, hi => Assert.Equal(ViewModels.FineTuningViewModel.MaxGain, hi.GainInfo.Bass));

                // Four of its twelve steps down from the top is 2.
                var pad = bass.GetChildAt(0).Height / 2f;
                HomeScreen.Touch(bass, 0, pad + 4.5f / 13 * (bass.Height - 2 * pad));
                Assert.All(system.Instruments, hi => Assert.Equal(2, hi.GainInfo.Bass));

                // Tapped at the top again 50 ms later (the thumb still gliding to the 2's step), the thumb stays at the top with the +6 it set.
                Android.OS.Looper.PumpMainLoop(System.TimeSpan.FromMilliseconds(50));
                HomeScreen.Touch(bass, 0, System.Math.Max(0, -bass.Top));
                Assert.All(system.Instruments, hi => Assert.Equal(ViewModels.FineTuningViewModel.MaxGain, hi.GainInfo.Bass));
                Android.OS.Looper.PumpMainLoop(System.TimeSpan.FromMilliseconds(400)); // both glides are over
                Assert.True(RunningApp.PumpUntil(() => bass.GetChildAt(0).TranslationY == -(bass.Height - bass.GetChildAt(0).Height) / 2f), $"thumb at {bass.GetChildAt(0).TranslationY}");

                // The first sound enhancer slider is noise; its far end reduces noise most.
                var noise = ((LabelAndSliderControl)fineTuning.View<ViewGroup>("slider_container").GetChildAt(0)).Slider;
                HomeScreen.Touch(noise, noise.Width - 1, 0);
                Assert.All(system.Instruments, hi => Assert.Equal("High", hi.SelectedProgram.GetCurrentFeatureValueNameForFeatureWithName("Pnr.Mode")));

                var reset = fineTuning.View<FooterControl>("footer").ButtonViews[0];
                Assert.True(reset.Enabled);
                Assert.Equal(SharedThemeManager.DarkTheme.SliderTrack, reset.DisabledColor); // its own colours, not the footer's
                Screen.Tap(reset);
                Assert.True(RunningApp.PumpUntil(() => system.Instruments.All(hi => hi.IsSelectedProgramAtFittedValues())));
                Assert.True(fineTuning.Window.DecorView.Shows("FineTuneToastReset"));
                Assert.False(reset.Enabled);
                RunningApp.PumpUntil(() => string.IsNullOrEmpty(fineTuning.ViewModel.Toast.Text)); // the toast's own time

                Screen.Tap(fineTuning.View<HeaderControl>("navigation").ButtonViews[0]);
                HomeScreen.Opens<Droid.MainActivity>();
            }
            finally
            {
                HomeScreen.BackToMain();
                HomeScreen.PressInstrumentsButton(found);
            }
        }

        [Fact]
        public void ATinnitusControlChangesTheInstrumentsOfTheTinnitusProgram()
        {
            Android.OS.Looper.PrepareMainLooper();
            var found = HomeScreen.ProgramOnInstruments;
            try
            {
                HomeScreen.PressInstrumentsButton(ProgramIndex.P4);
                var fineTuning = HomeScreen.OpenFineTuning();
                Screen.Tap(((ViewGroup)fineTuning.View<ViewGroup>("tabPane").GetChildAt(0)).GetChildAt(1));
                Assert.True(RunningApp.PumpUntil(() => fineTuning.View<ViewGroup>("amplitude_modulation")?.Visibility == ViewStates.Visible));

                // The sound variations: none, mild, moderate, strong.
                var variations = (ViewGroup)fineTuning.View<ViewGroup>("amplitude_modulation").GetChildAt(0);
                Screen.Tap(variations.GetChildAt(1));
                Assert.All(system.Instruments, hi => Assert.Equal("Mild", hi.SelectedProgram.GetCurrentFeatureValueNameForFeatureWithName("Tsg.AmplitudeModulationAttenuation")));
                Assert.True(fineTuning.View<View>("noise").Shows("TsgWhiteNoiseVariationsSlight"));
                // The tapped button shows its selected fill (the ripple) and contrast text; the one before it its outline and normal text.
                var (mild, none) = ((TSGButton)variations.GetChildAt(1), (TSGButton)variations.GetChildAt(0));
                Assert.IsType<RippleDrawable>(((StateListDrawable)mild.Background).CurrentDrawable);
                Assert.Equal(SharedThemeManager.DarkTheme.ElementContrast.ToDroidIntColor(), mild.CurrentTextColor);
                Assert.IsNotType<RippleDrawable>(((StateListDrawable)none.Background).CurrentDrawable);
                Assert.NotEqual(SharedThemeManager.DarkTheme.ElementContrast.ToDroidIntColor(), none.CurrentTextColor);
                // Tapped again, it stays selected and the caption above the value stays the white noise one.
                Screen.Tap(variations.GetChildAt(1));
                Assert.True(fineTuning.View<View>("noise").Shows("TsgNatucyveZosWhiteNoiseTabTitle"));

                Screen.Tap(variations.GetChildAt(0)); // back to none, as fitted
            }
            finally
            {
                HomeScreen.BackToMain();
                HomeScreen.PressInstrumentsButton(found);
            }
        }
    }
}
