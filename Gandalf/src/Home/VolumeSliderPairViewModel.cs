/*
 * Volume variant of the slider pair. The top slider always drives the right instrument, and the
 * bottom slider drives the left one when split or both when not. Every user action runs inside
 * DelayHearingUpdates, calls the base handler, writes the volume or mute state to the instruments,
 * updates the owner's card model and CardsVisible, and sends a tracking event. A slider value from
 * 0 to 1 is written as a byte volume from 1 to 255.
 */
using Gandalf.Audio;
using Gandalf.Managers.VolumeManager;
using Gandalf.Utils;
using Gandalf.ViewModels;
using CyveZo.App.Model;
using CyveZo.App.Resources;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.Logging;

namespace Gandalf.Home;

public class VolumeSliderPairViewModel : SliderPairViewModel
{
    /// <summary>
    /// Supplies the card model, card visibility and the program manager whose environment id,
    /// program index and favorite flag go into tracking events.
    /// </summary>
    private readonly HomeViewModel owner;

    public VolumeSliderPairViewModel(IVolumeManager volumeManager, HomeViewModel owner) : base(volumeManager)
    {
        // Styling needs no owner, so it runs before the owner is assigned.
        ApplyStyle(TopSlider);
        ApplyStyle(BottomSlider);
        
        this.owner = owner;
    }

    internal override bool IsVolumeSlider => true;

    internal override bool IsTSGSlider => false;

    internal override void DoTopMuteUnMuteCommand(bool muted)
    {
        DelayHearingUpdates(() =>
        {
            base.DoTopMuteUnMuteCommand(muted);
            TopSlider.Muted = muted;
            
            // The top slider's mute reaches the right instrument only.
            SetMicrophoneMuteRight(muted);
            
            owner.CardModel.VolumeAdjustedByUser();
            Tracker.MuteEvent()
                .VolumeMuted("Right", muted, 
                    owner.ProgramManager.GetCurrentSelectedEnvironmentID(),
                    (int)owner.ProgramManager.GetCurrentSelectedProgramIndex(),
                    owner.ProgramManager.IsInFavorite, "Volume");
        });
    }

    internal override void DoTopSliderChanged(float value)
    {
        DelayHearingUpdates(() =>
        {
            base.DoTopSliderChanged(value);
            
            // The old volume is read before writing, so the tracking event gets both the before
            // and after UI values.
            var oldVolumeRight = VolumeMapper.FromVolumeToUi(GetMicrophoneVolumeRight());
            
            // The cast truncates. Example: 0 gives 1, 0.5 gives 128 and 1 gives 255, so 0 is never
            // written.
            SetMicrophoneVolumeRight((byte)(1 + (value * 254)));
            
            var newVolumeRight = VolumeMapper.FromSliderToUi(value);

            owner.CardModel.VolumeChangedByUser(new Classes.StringsIds(UITestIDs.VolumeChanged,
                VolumeMapper.FromSliderToUi(value).ToString()), false, true);

            owner.CardModel.VolumeAdjustedByUser();
            // Cards are hidden while dragging and shown again once the value is committed.
            owner.CardsVisible = true;
            
            Tracker.VolumeEvent().VolumeChanged("Right", oldVolumeRight, newVolumeRight,
                owner.ProgramManager.GetCurrentSelectedEnvironmentID(),
                (int)owner.ProgramManager.GetCurrentSelectedProgramIndex(), "Volume", owner.ProgramManager.IsInFavorite);
        });
    }

    internal override void DoTopSliderChanging(float value)
    {
        DelayHearingUpdates(() =>
        {
            base.DoTopSliderChanging(value);
            owner.CardModel.VolumeChangingByUser(new Classes.StringsIds(UITestIDs.VolumeChanging, VolumeMapper.FromSliderToUi(value).ToString()), false, true);
            owner.CardsVisible = false;
        });
    }

    internal override void DoBottomMuteUnMuteCommand(bool muted)
    {
        DelayHearingUpdates(() =>
        {
            base.DoBottomMuteUnMuteCommand(muted);
            BottomSlider.Muted = muted;
            
            // When split, the bottom slider controls the left instrument alone; otherwise the same
            // state goes to both.
            if (IsSplit)
            {
                SetMicrophoneMuteLeft(muted);
                Tracker.MuteEvent().VolumeMuted("Left", muted, 
                    owner.ProgramManager.GetCurrentSelectedEnvironmentID(),
                    (int)owner.ProgramManager.GetCurrentSelectedProgramIndex(),
                    owner.ProgramManager.IsInFavorite, "Volume");
            }
            else
            {
                SetMicrophoneMuteBoth(muted);
                Tracker.MuteEvent().VolumeMuted("Both", muted, 
                    owner.ProgramManager.GetCurrentSelectedEnvironmentID(),
                    (int)owner.ProgramManager.GetCurrentSelectedProgramIndex(),
                    owner.ProgramManager.IsInFavorite, "Volume");
            }
            
            owner.CardModel.VolumeAdjustedByUser();
        });
    }

    internal override void DoBottomSliderChanging(float value)
    {
        DelayHearingUpdates(() =>
        {
            base.DoBottomSliderChanging(value);
            owner.CardModel.VolumeChangingByUser(new Classes.StringsIds(UITestIDs.VolumeChanging, VolumeMapper.FromSliderToUi(value).ToString()),
                IsSplit, false);
            owner.CardsVisible = false;
        });
    }

    internal override void DoBottomSliderChanged(float value)
    {
        DelayHearingUpdates(() =>
        {
            base.DoBottomSliderChanged(value);
            
            var newVal = VolumeMapper.FromSliderToUi(value);
            
            if (IsSplit)
            {
                var oldVolumeLeft = VolumeMapper.FromVolumeToUi(GetMicrophoneVolumeLeft());
                
                SetMicrophoneVolumeLeft((byte)(1 + (value * 254)));

                Tracker.VolumeEvent().VolumeChanged("Left", oldVolumeLeft, newVal,
                    owner.ProgramManager.GetCurrentSelectedEnvironmentID(),
                    (int)owner.ProgramManager.GetCurrentSelectedProgramIndex(), "Volume", owner.ProgramManager.IsInFavorite);
            }
            else
            {
                // When not split, the previous value for both instruments is taken from the left
                // instrument.
                var oldVolumeBoth = VolumeMapper.FromVolumeToUi(GetMicrophoneVolumeLeft());
                
                SetMicrophoneVolumeBoth((byte)(1 + (value * 254)));
                
                Tracker.VolumeEvent().VolumeChanged("Both", oldVolumeBoth, newVal,
                    owner.ProgramManager.GetCurrentSelectedEnvironmentID(),
                    (int)owner.ProgramManager.GetCurrentSelectedProgramIndex(), "Volume", owner.ProgramManager.IsInFavorite);
            }

            owner.CardModel.VolumeChangedByUser(new Classes.StringsIds(UITestIDs.VolumeChanged, VolumeMapper.FromSliderToUi(value).ToString()), IsSplit, false);
            owner.CardModel.VolumeAdjustedByUser();
            owner.CardsVisible = true;
        });
    }

    internal override void DoCollapseSplitCommand()
    {
        DelayHearingUpdates(() =>
        {
            // After collapsing, the bottom slider's value goes to both sides unless both sliders
            // are muted, in which case both stay muted and no volume is written. The 1.5 offset
            // rounds to nearest where the other writes truncate. Example: 0.002 gives 2 here but 1
            // in DoBottomSliderChanged.
            if (!IsSplit)
            {
                if (!TopSlider.Muted || !BottomSlider.Muted)
                {
                    var vol = (byte)(1.5f + BottomSlider.Slider.Value * 254);
                    SetMicrophoneVolumeBoth(vol);

                    // Writing one shared volume also clears both mute flags.
                    TopSlider.Muted = BottomSlider.Muted = false;
                }
                        
                owner.CardModel.VolumeAdjustedByUser();
            }
            // The split state is tracked on every toggle, whether splitting or collapsing.
            Tracker.VolumeEvent().Split(IsSplit,
                owner.ProgramManager.GetCurrentSelectedEnvironmentID(),
                (int)owner.ProgramManager.GetCurrentSelectedProgramIndex(),
                "N/A", owner.ProgramManager.IsInFavorite);
        });
    }

    private void ApplyStyle(MuteSliderViewModel slider)
    {
        // Sliders start disabled with the dark theme's mute icons and tints; the inner slider is
        // styled last.
        slider.Enabled = false;
        slider.MutedIconHidden = false;
        slider.MutedIcon = new ViewModels.Common.IconViewModel() { IconName = "icon_mute_outlined_s" };
        slider.MutedTint = SharedThemeManager.DarkTheme.Element;
        slider.UnmutedIcon = new ViewModels.Common.IconViewModel() { IconName = "icon_mute_filled_s" };
        slider.UnmuteTint = SharedThemeManager.DarkTheme.Brand;

        ApplyStyle(slider.Slider);
    }

    private void ApplyStyle(SliderViewModel slider)
    {
        slider.BackgroundColor = SharedThemeManager.DarkTheme.SliderTrack;
        slider.DisabledColor = SharedThemeManager.DarkTheme.SliderTrack;
        slider.HighlightedColor = SharedThemeManager.DarkTheme.Brand;
        slider.ThumbColor = SharedThemeManager.DarkTheme.Brand;

        // 0.2 is only the displayed starting position; nothing is written to the instruments here.
        slider.Value = .2f;
        slider.DefaultValues = new float[] { .7f };  // Normal hearing value
    }
}
