/*
 * Adapts the device slider pair for tinnitus sound volume. It styles both mute sliders and marks
 * itself as a TSG slider. Refresh lets the base AdjustVolumes show either split or unified
 * sliders. ShouldSplit returns true only when both sides are in use, share the same program index
 * and differ in their TSG-enabled flag.
 */
using Gandalf.Home;
using Gandalf.Managers.VolumeManager;
using Gandalf.ViewModels.Common;

namespace Gandalf.ViewModels.FineTuning
{
    public class TsgSliderPairViewModel : DeviceSliderPairViewModel
    {
        public TsgSliderPairViewModel(IVolumeManager volumeManager, IHomeViewModelProvider homeViewModelProvider) : base(volumeManager, homeViewModelProvider)
        {
            // Runs after the base constructor, which must already have created TopSlider and
            // BottomSlider.
            ApplyStyle(TopSlider);
            ApplyStyle(BottomSlider);
        }

        internal override bool IsTSGSlider { get => true; }

        private void ApplyStyle(MuteSliderViewModel slider)
        {
            // Sliders start disabled with the mute icon visible; outlined and filled icons mark
            // the muted and unmuted states.
            slider.Enabled = false;
            slider.MutedIconHidden = false;

            slider.MutedIcon = new IconViewModel() { IconName = "icon_mute_outlined_s" };
            slider.MutedTint = SharedThemeManager.DarkTheme.Element;

            slider.UnmutedIcon = new IconViewModel() { IconName = "icon_mute_filled_s" };
            slider.UnmuteTint = SharedThemeManager.DarkTheme.Brand;

            ApplyStyle(slider.Slider);
        }

        private void ApplyStyle(SliderViewModel slider)
        {
            slider.BackgroundColor = SharedThemeManager.DarkTheme.SliderTrack;
            slider.DisabledColor = SharedThemeManager.DarkTheme.SliderTrack;
            slider.HighlightedColor = SharedThemeManager.DarkTheme.Brand;
            slider.ThumbColor = SharedThemeManager.DarkTheme.Brand;
            // Starts at 0.2 with a single default marker at 0.7.
            slider.Value = 0.2f;
            slider.DefaultValues = new float[] { 0.7f };
        }

        private bool ShouldSplit()
        {
            // Two different programs or mix-ins always give a unified slider.
            if (ProgramManager.IsInTwoDifferentProgramsOrMixIns(deviceSlider: true, tsgCheck: false))
            {
                return false;
            }

            var leftInstruments = HearingSystem.Left;
            var rightInstruments = HearingSystem.Right;

            // When device has only one HI, always display unified slider
            if (leftInstruments.InUse && rightInstruments.InUse)
            {
                var leftProgram = leftInstruments.SelectedProgram;
                var rightProgram = rightInstruments.SelectedProgram;

                // For example, both sides on the same program with TSG on only the left gives
                // split sliders. Both on, both off, or different program indexes give a unified
                // slider.
                if (leftProgram.Index != rightProgram.Index || leftProgram.TSGEnabled == rightProgram.TSGEnabled)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        public void Refresh()
        {
            // TSGViewModel calls this once at construction.
            AdjustVolumes(ShouldSplit());
        }
    }
}
