/*
 * Drives a pair of mute sliders that show the left and right hearing instruments' microphone or
 * device volume, either as one joint value or split per side. AdjustVolumes is the single entry
 * point: it counts the instruments in use and routes to a one-instrument path, to the binaural
 * BiCROS paths (ForceSplit or the streamer view), or to the two-instrument path. The
 * two-instrument path either fills each slider per side in UpdateCommonSliderFromTwoInstrument or
 * joins them in UpdateCommonSliderFromOneInstrument. Hearing-system event overrides rerun
 * AdjustVolumes, and ScheduleVolumeDifferent debounces a forced rerun three seconds after the
 * latest call. Subclasses pick the mode through IsVolumeSlider and IsTSGSlider and react to user
 * input through the Do hooks.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Favorites;
using Gandalf.Favorites.Utilities;
using Gandalf.Managers.VolumeManager;
using Gandalf.UiUtilities;
using MvvmCross.Commands;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Accessories;
using CyveZo.App.Model.Auracast;
using CyveZo.App.Model.Auracast.DataModels;

namespace Gandalf.Home
{
    /// <summary>
    /// Slider values, labels and visibility are recomputed from the hearing system whenever
    /// AdjustVolumes runs, so changes made to the sliders elsewhere can be overwritten by the next
    /// event that triggers it.
    /// </summary>
    public abstract class SliderPairViewModel : HIConnectedViewModel
    {
        /// <summary>
        /// Shared by all subclasses; in this class it is used by GetSliderName to log a missing
        /// program or stream source.
        /// </summary>
        protected static readonly ILogger logger = LogProvider.LogManager.GetLogger<SliderPairViewModel>();

        /// <summary>
        /// Both sliders are created once in the constructor. In the per-side layout BottomSlider
        /// carries the left instrument and TopSlider the right one, as SetSlidersEnabledState
        /// shows.
        /// </summary>
        private MuteSliderViewModel topSlider;
        private MuteSliderViewModel bottomSlider;
        private bool splitIconVisible;
        private string splitIcon;
        private string collapseIcon;
        private PelnoDor splitTint;
        private PelnoDor collapseTint;
        private bool splitCollapsEnabled;
        /// <summary>
        /// Holds only the stored split choice; IsSplit also reads true for any binaural BiCROS
        /// setup, whatever this field holds.
        /// </summary>
        private bool split;

        private IMvxCommand collapseSplitCommand;

        /// <summary>
        /// True selects microphone volumes, the favorites' microphone values and surroundings
        /// labels; false selects device volumes and program or streamer names.
        /// </summary>
        internal abstract bool IsVolumeSlider { get; }
        /// <summary>
        /// Consulted when the two selected programs differ in TSG state: for the split icon in
        /// AdjustVolumes, for the mismatch test in the joint path, and to exclude the BiCROS value
        /// alignment.
        /// </summary>
        internal abstract bool IsTSGSlider { get; }

        /// <summary>
        /// True when both instruments list MicrophonePairing; this makes IsSplit read true and
        /// sends two-instrument updates to the BiCROS branches of AdjustVolumes.
        /// </summary>
        protected bool IsBinauralBiCrosSetup => HearingSystem.Left.SupportedHIFeatures.Contains(SupportedFeatures.MicrophonePairing)
                                               && HearingSystem.Right.SupportedHIFeatures.Contains(SupportedFeatures.MicrophonePairing);

        public IMvxCommand CollapseSplitCommand
        {
            get => collapseSplitCommand;
            set
            {
                if (collapseSplitCommand != value)
                {
                    collapseSplitCommand = value;
                    this.RaisePropertyChanged("CollapseSplitCommand");
                }
            }
        }

        public MuteSliderViewModel TopSlider
        {
            get => topSlider;
            set
            {
                if (topSlider != value)
                {
                    topSlider = value;
                    RaisePropertyChanged(nameof(TopSlider));
                }
            }
        }

        public MuteSliderViewModel BottomSlider
        {
            get => bottomSlider;
            // The setter is private, so within this class only the constructor replaces the bottom
            // slider, unlike TopSlider.
            private set
            {
                if (value != bottomSlider)
                {
                    bottomSlider = value;
                    RaisePropertyChanged(nameof(BottomSlider));
                }
            }
        }

        public bool SplitIconVisible
        {
            get => splitIconVisible;
            // Unlike the other setters, this one raises PropertyChanged even when the value is
            // unchanged, so every AdjustVolumes pass that writes it also notifies.
            set
            {
                splitIconVisible = value;
                RaisePropertyChanged(nameof(SplitIconVisible));
            }
        }

        public string SplitIcon
        {
            get => splitIcon;
            set
            {
                if (splitIcon != value)
                {
                    splitIcon = value;
                    RaisePropertyChanged(nameof(SplitIcon));
                }
            }
        }

        public string CollapseIcon
        {
            get => collapseIcon;
            set
            {
                if (collapseIcon != value)
                {
                    collapseIcon = value;
                    RaisePropertyChanged(nameof(CollapseIcon));
                }
            }
        }

        public PelnoDor SplitTint
        {
            get => splitTint;
            set
            {
                if (splitTint != value)
                {
                    splitTint = value;
                    RaisePropertyChanged(nameof(SplitTint));
                }
            }
        }

        public PelnoDor CollapseTint
        {
            get => collapseTint;
            set
            {
                if (collapseTint != value)
                {
                    collapseTint = value;
                    RaisePropertyChanged(nameof(CollapseTint));
                }
            }
        }

        public bool SplitCollapsEnabled
        {
            get => splitCollapsEnabled;
            set
            {
                if (splitCollapsEnabled != value)
                {
                    splitCollapsEnabled = value;
                    RaisePropertyChanged(nameof(SplitCollapsEnabled));
                }
            }
        }

        public bool IsSplit
        {
            // In a BiCROS setup this reads true even after IsSplit = false. The setter only
            // changes the stored flag and notifies when that flag changes, so in that setup
            // writing false can notify while the getter still returns true.
            get => IsBinauralBiCrosSetup || split;
            set
            {
                if (split != value)
                {
                    split = value;
                    RaisePropertyChanged(nameof(IsSplit));
                }
            }
        }

        /// <summary>
        /// Starts true and is set true again by every per-side update. The joint path writes slider
        /// values and mute states only while it is true.
        /// </summary>
        private bool enabled = true;

        public bool Enabled
        {
            get => enabled;
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    RaisePropertyChanged(nameof(Enabled));
                }
            }
        }

        /// <summary>
        /// Runs after CollapseSplitCommand has stored the new split state and recomputed the
        /// volumes; the base version does nothing.
        /// </summary>
        internal virtual void DoCollapseSplitCommand()
        {
        }

        /// <summary>
        /// Hooks for the mute toggle and for live dragging of each slider; the base versions ignore
        /// their input.
        /// </summary>
        internal virtual void DoTopMuteUnMuteCommand(bool muted)
        {
        }

        internal virtual void DoTopSliderChanging(float value)
        {
        }

        /// <summary>
        /// Called when a drag on the top slider finishes. The base stores the final value in the
        /// slider, so overrides that skip base leave the slider value unchanged.
        /// </summary>
        internal virtual void DoTopSliderChanged(float value)
        {
            TopSlider.Slider.Value = value;
        }

        internal virtual void DoBottomMuteUnMuteCommand(bool muted)
        {
        }

        internal virtual void DoBottomSliderChanging(float value)
        {
        }

        /// <summary>
        /// Same as the top slider's version, but stores the finished drag value in the bottom
        /// slider.
        /// </summary>
        internal virtual void DoBottomSliderChanged(float value)
        {
            BottomSlider.Slider.Value = value;
        }

        /// <summary>
        /// Sets the icon keys and tints, builds both sliders, and only then wires each slider's
        /// commands, since the sliders must exist before their commands are assigned.
        /// </summary>
        public SliderPairViewModel(IVolumeManager volumeManager) : base(volumeManager)
        {
            CollapseIcon = "icon_split1_s";
            SplitIcon = "icon_split2_s";

            // Both tints share the dark theme's element colour.
            CollapseTint = SplitTint = SharedThemeManager.DarkTheme.Element;
            SplitIconVisible = true;
            SplitCollapsEnabled = true;

            TopSlider = new MuteSliderViewModel();
            BottomSlider = new MuteSliderViewModel();
            // The commands bind to the virtual Do methods, so subclass overrides receive the
            // slider events.
            TopSlider.MuteUnmuteCommand = new MvxCommand<bool>(DoTopMuteUnMuteCommand);
            TopSlider.Slider.SlideChanging = new MvxCommand<float>(DoTopSliderChanging);
            TopSlider.Slider.SlideChanged = new MvxCommand<float>(DoTopSliderChanged);
            BottomSlider.MuteUnmuteCommand = new MvxCommand<bool>(DoBottomMuteUnMuteCommand);
            BottomSlider.Slider.SlideChanging = new MvxCommand<float>(DoBottomSliderChanging);
            BottomSlider.Slider.SlideChanged = new MvxCommand<float>(DoBottomSliderChanged);

            // The new split state is stored before AdjustVolumes, so the recompute lays out split
            // or joint sliders; the hook runs last, against the updated sliders.
            CollapseSplitCommand = new MvxCommand<bool>(b =>
            {
                IsSplit = b;
                AdjustVolumes();
                DoCollapseSplitCommand();
            });
        }

        /// <summary>
        /// force is passed only to the two-instrument path, where it lets a volume mismatch turn
        /// the joint slider into a split pair. ScheduleVolumeDifferent calls this with true, and
        /// the event handlers call it with false.
        /// </summary>
        public void AdjustVolumes(bool force = false)
        {
            var lHi = HearingSystem.Left;
            var rHi = HearingSystem.Right;

            // Routing depends only on how many instruments report InUse, not on which side they
            // are.
            var inUseCount = HearingSystem.Instruments.Count(x => x.InUse);

            switch (inUseCount)
            {
                case 1:
                    // With one instrument in use, the right one is taken if it is in use,
                    // otherwise the left.
                    var activeHi = rHi.InUse ? rHi : lHi;
                    // UpdateVolumeUsingOneInstrument then clears SplitCollapsEnabled unless
                    // IsSplit still reads true, as it does in BiCROS.
                    IsSplit = false;
                    UpdateVolumeUsingOneInstrument(activeHi);
                    SplitIconVisible = false;
                    break;

                case 2:
                    // Both BiCROS branches need MicrophonePairing on both sides. The volume slider
                    // is always forced split, while the other slider goes through the
                    // streamer-mode check.
                    if (IsVolumeSlider && IsBinauralBiCrosSetup)
                    {
                        ForceSplit(lHi, rHi);
                    }
                    else if (!IsVolumeSlider && IsBinauralBiCrosSetup)
                    {
                        HandleBiCrossStreamerViewLogic(lHi, rHi);
                    }
                    else
                    {
                        // The icon shows when both selected programs agree on TSG or this pair
                        // ignores TSG. For example, a TSG slider with TSG on only the left program
                        // hides it.
                        SplitIconVisible = lHi.SelectedProgram.TSGEnabled == rHi.SelectedProgram.TSGEnabled || !IsTSGSlider;
                        UpdateVolumeUsingTwoInstruments(lHi, rHi, force);
                    }

                    break;

                // Any count other than one or two, such as zero instruments in use, disables both
                // sliders without touching their values or labels.
                default:
                    if (TopSlider != null)
                    {
                        TopSlider.Enabled = false;
                    }

                    if (BottomSlider != null)
                    {
                        BottomSlider.Enabled = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Without StreamerMode on either side, the pair is forced split like the volume slider.
        /// With it, both sides are first filled per side and then collapsed onto the bottom slider,
        /// so only one slider is shown.
        /// </summary>
        private void HandleBiCrossStreamerViewLogic(IHearingInstrument leftHi, IHearingInstrument rightHi)
        {
            var haHasStreamerMode = IsAnyHiInTransmitterMode();

            if (!haHasStreamerMode)
            {
                ForceSplit(leftHi, rightHi);
                return;
            }

            // In a BiCROS setup IsSplit still reads true after this, so only the stored flag
            // changes; SetStreamerLabelsAndSplitForBiCross sets it back to true.
            IsSplit = false;
            SplitIconVisible = false;

            UpdateCommonSliderFromTwoInstrument(leftHi, rightHi);
            SetStreamerLabelsAndSplitForBiCross(leftHi, rightHi);
        }

        /// <summary>
        /// Shows only the bottom slider, labelled with a side letter and one side's name.
        /// IsLeftMaster on the left instrument picks the right-side letter and name, otherwise the
        /// left ones are used. The hidden top slider copies the bottom slider's value and defaults.
        /// </summary>
        private void SetStreamerLabelsAndSplitForBiCross(IHearingInstrument leftHi, IHearingInstrument rightHi)
        {
            var invertSliderDisplayOrder = HearingSystem.Left.SupportedHIFeatures.Contains(SupportedFeatures.IsLeftMaster);

            IsSplit = true;
            BottomSlider.LabelRight = invertSliderDisplayOrder ? new StringsIds("ProgramItemTopRightLetter") : new StringsIds("ProgramItemTopLeftLetter");
            BottomSlider.LabelLeft = invertSliderDisplayOrder ? GetSliderName(rightHi) : GetSliderName(leftHi);
            BottomSlider.LabelsVisible = true;
            BottomSlider.VisibleLeftLabel = true;
            BottomSlider.VisibleRightLabel = true;
            BottomSlider.Enabled = true;
            BottomSlider.Visible = true;

            TopSlider.Visible = false;
            TopSlider.Enabled = false;
            TopSlider.LabelsVisible = TopSlider.VisibleLeftLabel = TopSlider.VisibleRightLabel = false;
            TopSlider.Slider.Value = BottomSlider.Slider.Value;
            TopSlider.Slider.DefaultValues = BottomSlider.Slider.DefaultValues;
            TopSlider.Slider.DefaultValue = BottomSlider.Slider.DefaultValue;

            SplitIconVisible = false;
        }

        /// <summary>
        /// True if either instrument lists StreamerMode; this decides whether
        /// HandleBiCrossStreamerViewLogic uses the streamer layout.
        /// </summary>
        private bool IsAnyHiInTransmitterMode()
        {
            var lHasStreamerMode = HearingSystem.Left.SupportedHIFeatures.Contains(SupportedFeatures.StreamerMode);
            var rHasStreamerMode = HearingSystem.Right.SupportedHIFeatures.Contains(SupportedFeatures.StreamerMode);

            return lHasStreamerMode || rHasStreamerMode;
        }

        /// <summary>
        /// Force the two hi instruments to separate sliders, no matter what the hi says
        /// </summary>
        private void ForceSplit(IHearingInstrument lHi, IHearingInstrument rHi)
        {
            // The letters are set before the per-side update, which changes LabelRight only in its
            // joint branch; that branch is skipped because IsSplit is now true, so the letters
            // stay. BottomSlider gets the left letter because it carries the left instrument.
            IsSplit = true;
            TopSlider.LabelRight = new StringsIds("ProgramItemTopRightLetter");
            BottomSlider.LabelRight = new StringsIds("ProgramItemTopLeftLetter");

            UpdateCommonSliderFromTwoInstrument(lHi, rHi);

            // Hidden after the update because the per-side update can turn the split icon back on.
            SplitIconVisible = false;
        }

        /// <summary>
        /// With both instruments in steady connection, a forced call on the volume slider adds a
        /// split when the programs or mix-ins differ or the microphone volumes differ. The |= never
        /// clears an existing split, and without force the stored split state is kept.
        /// </summary>
        private void UpdateVolumeUsingTwoInstruments(IHearingInstrument lHi, IHearingInstrument rHi, bool forceSplit = false)
        {
            if (lHi.State == HearingInstrumentState.SteadyConnection && rHi.State == HearingInstrumentState.SteadyConnection)
            {
                // For the Surroundings relevant slider need to be synced, we always present a joint slider
                // For Music we should check that both HIs are basically in the same state before joining the sliders
                IsSplit |= (ProgramManager.IsInTwoDifferentProgramsOrMixIns(!IsVolumeSlider, true)
                            || lHi.MicrophoneVolume != rHi.MicrophoneVolume) && forceSplit && IsVolumeSlider;
            }

            // In split mode the side letters are applied after the per-side update, with the left
            // letter on BottomSlider because it carries the left instrument.
            if (IsSplit)
            {
                UpdateCommonSliderFromTwoInstrument(lHi, rHi);
                TopSlider.LabelRight = new StringsIds("ProgramItemTopRightLetter");
                BottomSlider.LabelRight = new StringsIds("ProgramItemTopLeftLetter");
            }
            else
            {
                UpdateCommonSliderFromOneInstrument(lHi, rHi, forceSplit);
            }
        }

        /// <summary>
        /// Shows both sliders with one joint value. The full update runs only when both sides are
        /// in steady connection and out of the charging box, and both available program indexes are
        /// in range. Otherwise, a steady, discharging side is shown through the per-side update.
        /// </summary>
        private void UpdateCommonSliderFromOneInstrument(IHearingInstrument lHi, IHearingInstrument rHi, bool forceSplit)
        {
            TopSlider.Visible = true;
            BottomSlider.Visible = true;
            if (lHi.State == HearingInstrumentState.SteadyConnection && lHi.BatteryChargingState != HIBatteryChargingState.ChargingBoxAttached &&
                rHi.State == HearingInstrumentState.SteadyConnection && rHi.BatteryChargingState != HIBatteryChargingState.ChargingBoxAttached)
            {
                if (ProgramManager.AvailableIndexLeft >= 0 && ProgramManager.AvailableIndexLeft < ProgramManager.AvailableProgramDefinitions.Count &&
                    ProgramManager.AvailableIndexRight >= 0 && ProgramManager.AvailableIndexRight < ProgramManager.AvailableProgramDefinitions.Count)
                {
                    var lProgram = lHi.GetProgramForIndex((ProgramIndex) ProgramManager.AvailableProgramDefinitions[ProgramManager.AvailableIndexLeft].Index);
                    var rProgram = rHi.GetProgramForIndex((ProgramIndex) ProgramManager.AvailableProgramDefinitions[ProgramManager.AvailableIndexRight].Index);

                    // Uses the volumes last stored for each selected program, not the live
                    // instrument volume, and falls back to the instrument's default when the
                    // stored value is undefined.
                    var topVolume = IsVolumeSlider ? lProgram.LastKnownMicrophoneVolume : lProgram.LastKnownDeviceVolume;
                    var bottomVolume = IsVolumeSlider ? rProgram.LastKnownMicrophoneVolume : rProgram.LastKnownDeviceVolume;

                    if (topVolume.IsUndefined())
                    {
                        topVolume = IsVolumeSlider ? lHi.DefaultMicrophoneVolume : lHi.DefaultDeviceVolume;
                    }

                    if (bottomVolume.IsUndefined())
                    {
                        bottomVolume = IsVolumeSlider ? rHi.DefaultMicrophoneVolume : rHi.DefaultDeviceVolume;
                    }

                    if (BottomSlider == null)
                        return;

                    //if lProgram and rProgram are the same program
                    SplitCollapsEnabled = lProgram.Index == rProgram.Index;
                    SetSlidersEnabledState(lHi, rHi);

                    // On the volume slider, the surroundings label appears whenever either side
                    // has a device mix-in or an active mix-in, and is empty otherwise or for TSG
                    // programs. On the device slider, both sliders show the left instrument's name
                    // unless a program uses TSG, which gives a single-space text.
                    if (IsVolumeSlider)
                    {
                        if (!lProgram.TSGEnabled && !rProgram.TSGEnabled)
                        {
                            //surroundings volume slider label logic
                            if (lProgram.HasDeviceMixIn(lHi) || rProgram.HasDeviceMixIn(rHi) || lHi.MixInState != HIMixInState.Stopped || rHi.MixInState != HIMixInState.Stopped)
                            {
                                TopSlider.LabelLeft = new StringsIds("HomeSliderLabelSurroundingsVolume");
                                BottomSlider.LabelLeft = new StringsIds("HomeSliderLabelSurroundingsVolume");
                            }
                            else
                            {
                                //home program doesn't have a label
                                TopSlider.LabelLeft = new StringsIds();
                                BottomSlider.LabelLeft = new StringsIds();
                            }
                        }
                        else //music or tv-sync
                        {
                            TopSlider.LabelLeft = new StringsIds();
                            BottomSlider.LabelLeft = new StringsIds();
                        }
                    }
                    else
                    {
                        var sliderName = GetSliderName(lHi);

                        if (!lProgram.TSGEnabled && !rProgram.TSGEnabled)
                        {
                            // Music volume slider label logic
                            TopSlider.LabelLeft = sliderName;
                            BottomSlider.LabelLeft = sliderName;
                        }
                        else
                        {
                            TopSlider.LabelLeft = new StringsIds(null, " ");
                            BottomSlider.LabelLeft = new StringsIds(null, " ");
                        }
                    }

                    // In both cases only the bottom slider shows its left label; the split case
                    // also turns on both right labels.
                    if (IsSplit)
                    {
                        // If the case is already split, show the letter icons if there is a right ear program
                        TopSlider.VisibleLeftLabel = false;
                        BottomSlider.VisibleLeftLabel = true;
                        TopSlider.VisibleRightLabel = true;
                        BottomSlider.VisibleRightLabel = true;
                    }
                    else
                    {
                        TopSlider.VisibleLeftLabel = false;
                        BottomSlider.VisibleLeftLabel = true;
                    }
                    TopSlider.LabelsVisible = true;
                    BottomSlider.LabelsVisible = true;

                    // The labels are already in place; slider values are left untouched when even
                    // a default volume is undefined.
                    if (bottomVolume.IsUndefined() || topVolume.IsUndefined())
                        return;

                    // The left side's favorite is preferred; the right one is used only when the
                    // left program information is null.
                    var selectedFavorite = ProgramManager.AvailableProgramInformationLeft == null ? ProgramManager.AvailableProgramInformationRight?.Favorite : ProgramManager.AvailableProgramInformationLeft.Favorite;
                    float volume;
                    if (selectedFavorite != null)
                    {
                        var topVol = IsVolumeSlider ? selectedFavorite.MicrophoneVolumeLeft : selectedFavorite.DeviceVolumeLeft;
                        var botVol = IsVolumeSlider ? selectedFavorite.MicrophoneVolumeRight : selectedFavorite.DeviceVolumeRight;
                        var botVolumeF = ConvertVolumeToFloat(botVol.CurrentVolume);
                        var topVolumeF = ConvertVolumeToFloat(topVol.CurrentVolume);
                        // A favorite gives a single default only when both sides convert to the
                        // same value and neither side is muted. For example, 128 and 128 unmuted
                        // give 0.5, while 128 and 129, or a muted side, give -1.
                        if (Math.Abs(botVolumeF - topVolumeF) < float.Epsilon && topVol.Muted == botVol.Muted && !topVol.Muted)
                        {
                            volume = topVolumeF;
                        }
                        else
                        {
                            volume = -1;
                        }
                    }
                    else
                    {
                        // Without a favorite, the right instrument's default volume becomes the
                        // joint default.
                        volume = IsVolumeSlider ? ConvertVolumeToFloat(rHi.DefaultMicrophoneVolume.CurrentVolume) : ConvertVolumeToFloat(rHi.DefaultDeviceVolume.CurrentVolume);
                    }

                    TopSlider.Slider.DefaultValues = BottomSlider.Slider.DefaultValues = new float[] { volume };

                    // While Enabled is false, the sliders keep their previous values and mute
                    // states.
                    if (Enabled)
                    {
                        // The joint slider shows the lower side. For example, raw volumes 200 and
                        // 150 give (150 - 1) / 254, about 0.59.
                        var value = Math.Min(topVolume.CurrentVolume, bottomVolume.CurrentVolume);
                        BottomSlider.Slider.Value = TopSlider.Slider.Value = ConvertVolumeToFloat(value);

                        if (topVolume.Muted == bottomVolume.Muted)
                        {
                            BottomSlider.Muted = TopSlider.Muted = bottomVolume.Muted;

                            // && binds tighter than ||, so a TSG mismatch counts only for a TSG
                            // slider, while any difference in raw volume always counts.
                            if (topVolume.CurrentVolume != bottomVolume.CurrentVolume || lHi.SelectedProgram.TSGEnabled != rHi.SelectedProgram.TSGEnabled && IsTSGSlider)
                            {
                                // A forced run turns the mismatch into a split and redraws
                                // unforced. That redraw takes the per-side path because IsSplit
                                // now reads true.
                                if (forceSplit)
                                {
                                    // Overriding the slider values of the binaural setup when forced split on streamer view 
                                    IsSplit = true;
                                    UpdateVolumeUsingTwoInstruments(lHi, rHi);
                                    return;
                                }

                                // Unforced, a volume mismatch waits for the scheduled forced
                                // recompute, unless both sides are muted.
                                if (!topVolume.Muted || !bottomVolume.Muted)
                                {
                                    ScheduleVolumeDifferent();
                                }
                            }
                        }
                        else
                        {
                            // Differing mute states are handled like differing volumes; until the
                            // recompute runs, the joint slider shows as unmuted.
                            if (forceSplit)
                            {
                                // Overriding the slider values of the binaural setup when forced split on streamer view 
                                IsSplit = true;
                                UpdateVolumeUsingTwoInstruments(lHi, rHi);
                                return;
                            }

                            ScheduleVolumeDifferent();
                            BottomSlider.Muted = TopSlider.Muted = false;
                        }
                    }
                }
            }
            else if (lHi.State == HearingInstrumentState.SteadyConnection && lHi.BatteryChargingState == HIBatteryChargingState.Discharging)
            {
                // A steady, discharging left side fills both sliders through the per-side update;
                // the right side is checked only if the left one is not in that state.
                UpdateCommonSliderFromTwoInstrument(lHi, lHi);
            }
            else if (rHi.State == HearingInstrumentState.SteadyConnection && rHi.BatteryChargingState == HIBatteryChargingState.Discharging)
            {
                UpdateCommonSliderFromTwoInstrument(rHi, rHi);
            }
            else
            {
                UpdateCommonSliderFromTwoInstrument(rHi, lHi);
            }
        }

        /// <summary>
        /// Deadline for the debounced forced recompute; every ScheduleVolumeDifferent call moves it
        /// to three seconds from that call.
        /// </summary>
        private DateTime shouldInvokeAdjustVolumeAt;
        /// <summary>
        /// True while a wait loop is running, so further calls only move the deadline.
        /// </summary>
        private bool willInvokeAdjustVolume;
        /// <summary>
        /// The first call starts a loop that sleeps until the deadline, and calls made meanwhile
        /// push the deadline out without starting another loop. For example, calls at 0 s and 2 s
        /// give one AdjustVolumes(true) at about 5 s. Because this is async void, callers continue
        /// at once.
        /// </summary>
        private async void ScheduleVolumeDifferent()
        {
            shouldInvokeAdjustVolumeAt = DateTime.Now.Add(TimeSpan.FromSeconds(3));
            if (!willInvokeAdjustVolume)
            {
                willInvokeAdjustVolume = true;
                double delay;
                // The deadline is re-read after each delay, which is how extensions made during
                // the await are picked up.
                while ((delay = shouldInvokeAdjustVolumeAt.Subtract(DateTime.Now).TotalMilliseconds) > 0)
                {
                    await Task.Delay((int)delay);
                }
                // Cleared before the recompute so that any later call starts a fresh wait.
                willInvokeAdjustVolume = false;
                AdjustVolumes(true);
            }
        }

        /// <summary>
        /// Get the hearing instrument's current program, fallback to available programs if needed
        /// </summary>
        public IProgram GetSelectedProgram(IHearingInstrument hi)
        {
            // The instrument's side picks which available index to look up; if no program
            // information exists for it, the instrument's own selected program is returned.
            var programDefinitionIndex = hi.Side == HearingInstrumentSide.Left ? ProgramManager.AvailableIndexLeft : ProgramManager.AvailableIndexRight;
            ProgramInformation availableProgramInformation = ProgramManager.GetProgramInformationForIndex(programDefinitionIndex);
            if (availableProgramInformation == null)
            {
                return hi.SelectedProgram;
            }

            var program = hi.GetProgramForIndex((ProgramIndex) availableProgramInformation.Index);
            if (!program.IsAvailable)
            {
                // Temporary fallback if the UI sequence of content is not aligned with plug-in state
                program = ProgramManager.GetProgramFromHI((ProgramIndex) availableProgramInformation.Index);
            }
            return program;
        }

        /// <summary>
        /// A null program logs an error and yields a single-space text. The volume slider gets only
        /// the surroundings label or an empty one. Otherwise the program name is used, or a single
        /// space for TSG; a streaming program gets an accessory key instead, and a mixed-in
        /// streamer gets its source name.
        /// </summary>
        private StringsIds GetSliderName(IHearingInstrument hi)
        {
            var program = GetSelectedProgram(hi);
            if (program == null)
            {
                logger.Error("Selected program is null");
                return new StringsIds("TODO UX", " ");
            }

            if (IsVolumeSlider)
            {
                StringsIds label = new StringsIds();
                if (program.HasDeviceMixIn(hi) || hi.MixInState != HIMixInState.Stopped)
                {
                    label = new StringsIds("HomeSliderLabelSurroundingsVolume");
                }

                return label;
            }

            StringsIds labelName = new StringsIds(null, program.TSGEnabled ? " " : program.Name);

            if (program.IsStreamingProgram)
            {
                switch (program.AccessoryType)
                {
                    case ProgramAccessoryType.StreamerPro:
                        labelName = new StringsIds("HomeSliderStreamer1Gen");
                        break;
                    case ProgramAccessoryType.Streamer2:
                        labelName = new StringsIds("HomeSliderStreamer2Gen");
                        break;
                    case ProgramAccessoryType.Mic2:
                        labelName = new StringsIds("HomeSliderMic2Gen");
                        break;
                    case ProgramAccessoryType.Mic3:
                        labelName = new StringsIds("HomeSliderMic3Gen");
                        break;
                    case ProgramAccessoryType.Mic1:
                        labelName = new StringsIds("HomeSliderMic1Gen");
                        break;
                    // Generic accessories reuse the first-generation microphone key.
                    case ProgramAccessoryType.GenericAccessory:
                        labelName = new StringsIds("HomeSliderMic1Gen");
                        break;
                    default:
                        labelName = new StringsIds();
                        break;
                }
            }
            else if (hi.HasStreamerMixedIn)
            {
                // The mixed-in source is the one whose program slot matches the instrument's
                // current stream source slot.
                var streamSource = hi.StreamSources.FirstOrDefault(x =>
                x.ProgramSlot == hi.CurrentStreamSourceSlotIndex);
                if (streamSource != null)
                {
                    labelName = new StringsIds("TODO UX", streamSource.Name);
                }
                else if (hi.CurrentStreamSourceSlotIndex == (byte)MemorySlot.Slot7)
                {
                    // Slot7 with no listed source is labelled from the Auracast manager's active
                    // stream, or as "Auracast" when there is no stream or the manager is null.
                    AuracastStream stream = AuracastManager?.ActiveStream;

                    labelName = new StringsIds("TODO UX", stream != null ? stream.Name : "Auracast");
                }
                else
                {
                    logger.Error("Stream source is null");
                    labelName = new StringsIds("TODO UX", " ");
                }
            }

            return labelName;
        }

        /// <summary>
        /// Fills each slider from its own side; lHi and rHi may be the same instrument, as in the
        /// one-instrument path. When either available program index is out of range, only the
        /// enabled states are updated.
        /// </summary>
        private void UpdateCommonSliderFromTwoInstrument(IHearingInstrument lHi, IHearingInstrument rHi)
        {
            // The locals are crossed: the left instrument drives BottomSlider and the right one
            // drives TopSlider, matching SetSlidersEnabledState and the side letters set in
            // ForceSplit.
            var topSlider = BottomSlider;
            var bottomSlider = TopSlider;

            SetSlidersEnabledState(lHi, rHi);

            if (ProgramManager.AvailableIndexLeft >= 0 && ProgramManager.AvailableIndexLeft < ProgramManager.AvailableProgramDefinitions.Count &&
                ProgramManager.AvailableIndexRight >= 0 && ProgramManager.AvailableIndexRight < ProgramManager.AvailableProgramDefinitions.Count)
            {
                var lProgram = lHi.GetProgramForIndex((ProgramIndex) ProgramManager.AvailableProgramDefinitions[ProgramManager.AvailableIndexLeft].Index);
                var rProgram = rHi.GetProgramForIndex((ProgramIndex) ProgramManager.AvailableProgramDefinitions[ProgramManager.AvailableIndexRight].Index);

                // The volume slider shows the live microphone volume. On the device slider, a
                // muted slider shows the program's last known device volume instead of the live
                // one, using the mute flag from the previous pass.
                var topVolume = IsVolumeSlider ? lHi.MicrophoneVolume : topSlider.Muted ? lProgram.LastKnownDeviceVolume : lHi.DeviceVolume;
                var bottomVolume = IsVolumeSlider ? rHi.MicrophoneVolume : bottomSlider.Muted ? rProgram.LastKnownDeviceVolume : rHi.DeviceVolume;

                bool isLeftStreamer = false;
                bool isRightStreamer = false;

                // If any instrument has a streamer mixed in, both sides get slider values even
                // without a device mix-in.
                bool showLabels = HearingSystem.Instruments.Where(x => x.HasStreamerMixedIn).Any();

                // A side with none of volume mode, device mix-in or a mixed-in streamer is marked
                // as a streamer, and its slider values are left as they were.
                if (IsVolumeSlider || GetSelectedProgram(lHi).HasDeviceMixIn(lHi) || showLabels)
                {
                    var selectedFavorite = ProgramManager.AvailableProgramInformationLeft?.Favorite;
                    float volume;
                    if (selectedFavorite != null)
                    {
                        var vol = IsVolumeSlider ? selectedFavorite.MicrophoneVolumeLeft : selectedFavorite.DeviceVolumeLeft;
                        volume = vol.Muted ? -1.0f : ConvertVolumeToFloat(vol.CurrentVolume);
                    }
                    else
                    {
                        volume = IsVolumeSlider ? ConvertVolumeToFloat(lHi.DefaultMicrophoneVolume.CurrentVolume) : ConvertVolumeToFloat(lHi.DefaultDeviceVolume.CurrentVolume);
                    }
                    topSlider.Visible = true;
                    // The left side sets defaults on both sliders, and the right block runs
                    // afterwards and overwrites TopSlider's defaults, so this order must be kept.
                    // A muted favorite side gives -1.
                    topSlider.Slider.DefaultValues = bottomSlider.Slider.DefaultValues = new float[] { volume };
                    topSlider.Slider.Value = ConvertVolumeToFloat(topVolume.CurrentVolume);
                    topSlider.Muted = topVolume.Muted;
                }
                else
                {
                    isLeftStreamer = true;
                }

                if (IsVolumeSlider || GetSelectedProgram(rHi).HasDeviceMixIn(rHi) || showLabels)
                {
                    var selectedFavorite = ProgramManager.AvailableProgramInformationRight?.Favorite;
                    float volume;
                    if (selectedFavorite != null)
                    {
                        var vol = IsVolumeSlider ? selectedFavorite.MicrophoneVolumeRight : selectedFavorite.DeviceVolumeRight;
                        volume = vol.Muted ? -1.0f : ConvertVolumeToFloat(vol.CurrentVolume);
                    }
                    else
                    {
                        volume = IsVolumeSlider ? ConvertVolumeToFloat(rHi.DefaultMicrophoneVolume.CurrentVolume) : ConvertVolumeToFloat(rHi.DefaultDeviceVolume.CurrentVolume);
                    }

                    bottomSlider.Visible = true;
                    bottomSlider.Slider.DefaultValues = new float[] { volume };
                    bottomSlider.Slider.Value = ConvertVolumeToFloat(bottomVolume.CurrentVolume);
                    bottomSlider.Muted = bottomVolume.Muted;
                }
                else
                {
                    isRightStreamer = true;
                }

                // Hiding happens only when exactly one side is marked, and &= never makes a hidden
                // slider visible.
                if (isLeftStreamer != isRightStreamer)
                {
                    topSlider.Visible &= !isLeftStreamer;
                    bottomSlider.Visible &= !isRightStreamer;
                }

                // Auto fix for volume display to consider IsLeftMaster and invert slider order. Only relevant for TSG modes when the switch button is hidden
                if(IsBinauralBiCrosSetup && !IsVolumeSlider && !IsTSGSlider && Math.Abs(topSlider.Slider.Value - bottomSlider.Slider.Value) > 0.1) 
                {
                    // The left instrument's StreamerMode decides which side copies: with it, the
                    // left slider takes the right value; without it, the right slider takes the
                    // left value. A gap of 0.1 or less is left alone.
                    if (HearingSystem.Left.SupportedHIFeatures.Contains(SupportedFeatures.StreamerMode))
                    {
                        topSlider.Slider.Value = bottomSlider.Slider.Value;
                    }
                    else
                    {
                        bottomSlider.Slider.Value = topSlider.Slider.Value;
                    }
                }

                // Setting Enabled to true here lets later joint updates write slider values again.
                Enabled = true;

                // When the two sides differ in program or mix-in, splitting and collapsing are
                // disabled and each side is labelled separately.
                if (ProgramManager.IsInTwoDifferentProgramsOrMixIns(!IsVolumeSlider, true))
                {
                    SplitIconVisible = false;
                    SplitCollapsEnabled = false;

                    if (IsVolumeSlider)
                    {
                        var rSelectedProgram = GetSelectedProgram(rHi);
                        // A side counts as music or TV-sync when its unified environment id is
                        // Music, Music1 or TVSync.
                        var rProgramIsMusicOrTVSync = rSelectedProgram.UnifiedEnvironmentId == (byte)Surroundings.Music ||
                                                      rSelectedProgram.UnifiedEnvironmentId == (byte)Surroundings.Music1 ||
                                                      rSelectedProgram.UnifiedEnvironmentId == (byte)Surroundings.TVSync;

                        var lSelectedProgram = GetSelectedProgram(lHi);
                        var lProgramIsMusicOrTVSync = lSelectedProgram.UnifiedEnvironmentId == (byte)Surroundings.Music ||
                                         lSelectedProgram.UnifiedEnvironmentId == (byte)Surroundings.Music1 ||
                                         lSelectedProgram.UnifiedEnvironmentId == (byte)Surroundings.TVSync;

                        var isMusicOrTvSync = rProgramIsMusicOrTVSync && lProgramIsMusicOrTVSync;

                        // A side shows its program name only when its mix-in is stopped and it is
                        // not music or TV-sync; otherwise it shows the surroundings label.
                        bottomSlider.LabelLeft = rHi.MixInState == HIMixInState.Stopped && !rProgramIsMusicOrTVSync ? new StringsIds(UITestIDs.ProgramName, rSelectedProgram.Name) : new StringsIds("HomeSliderLabelSurroundingsVolume");
                        if (isMusicOrTvSync)
                        {
                            // Experimental: hide label if music and tv-sync
                            topSlider.LabelLeft = new StringsIds();
                        }
                        else
                        {
                            // default behaviour
                            topSlider.LabelLeft = lHi.MixInState == HIMixInState.Stopped && !lProgramIsMusicOrTVSync ? new StringsIds(UITestIDs.ProgramName, lSelectedProgram.Name) : new StringsIds("HomeSliderLabelSurroundingsVolume");
                        }
                    }
                    else
                    {
                        bottomSlider.LabelLeft = GetSliderName(rHi);
                        topSlider.LabelLeft = GetSliderName(lHi);
                    }
                }
                else
                {
                    SplitIconVisible = true;
                    // Collapse is allowed only when both sides have the same streamer marking, so
                    // a pair with one hidden slider cannot be collapsed.
                    SplitCollapsEnabled = isLeftStreamer == isRightStreamer;

                    if (IsSplit)
                    {
                        if (IsVolumeSlider)
                        {
                            var slashSurroundingsVolumeForLHi = lHi.MixInState == HIMixInState.Stopped;
                            var slashSurroundingsVolumeForRHi = rHi.MixInState == HIMixInState.Stopped;
                            // The left label shows surroundings only when the left mix-in runs and
                            // the right one is stopped. For example, with both running, the left
                            // label stays empty while the right shows surroundings.
                            var showSomethingForLeft = !slashSurroundingsVolumeForRHi;

                            bottomSlider.LabelLeft = slashSurroundingsVolumeForRHi ? GetSliderName(rHi) : new StringsIds("HomeSliderLabelSurroundingsVolume");
                            topSlider.LabelLeft = slashSurroundingsVolumeForLHi || showSomethingForLeft ? new StringsIds() : new StringsIds("HomeSliderLabelSurroundingsVolume");
                        }
                        else
                        {
                            bottomSlider.LabelLeft = GetSliderName(rHi);
                            topSlider.LabelLeft = new StringsIds();
                        }
                    }
                    else
                    {
                        // Joint layout: TopSlider's label is emptied and BottomSlider carries the
                        // right side's name, or a single space for TSG; the right-hand labels are
                        // cleared.
                        bottomSlider.LabelLeft = new StringsIds();
                        topSlider.LabelLeft = GetSelectedProgram(rHi).TSGEnabled ? new StringsIds(null, " ") : GetSliderName(rHi);

                        // When BottomSlider shows only a single space and the left mix-in is
                        // active, TopSlider shows the surroundings label instead.
                        if (topSlider.LabelLeft.Text == " " && lHi.MixInState != HIMixInState.Stopped)
                        {
                            bottomSlider.LabelLeft = new StringsIds("HomeSliderLabelSurroundingsVolume");
                        }

                        bottomSlider.LabelRight = new StringsIds();
                        topSlider.LabelRight = new StringsIds();
                    }
                }
            }
        }

        /// <summary>
        /// BottomSlider follows the left instrument and TopSlider the right. A side is enabled only
        /// in steady connection and outside the charging box; the device slider also needs a
        /// connected device or a mixed-in streamer.
        /// </summary>
        private void SetSlidersEnabledState(IHearingInstrument lHi, IHearingInstrument rHi)
        {
            BottomSlider.Enabled = lHi.State == HearingInstrumentState.SteadyConnection && (IsVolumeSlider || lHi.IsDeviceConnected || lHi.HasStreamerMixedIn) && lHi.BatteryChargingState != HIBatteryChargingState.ChargingBoxAttached;
            TopSlider.Enabled = rHi.State == HearingInstrumentState.SteadyConnection && (IsVolumeSlider || rHi.IsDeviceConnected || rHi.HasStreamerMixedIn) && rHi.BatteryChargingState != HIBatteryChargingState.ChargingBoxAttached;
        }

        /// <summary>
        /// One instrument drives both sliders, and collapse stays possible only if IsSplit still
        /// reads true.
        /// </summary>
        private void UpdateVolumeUsingOneInstrument(IHearingInstrument hi)
        {
            UpdateCommonSliderFromTwoInstrument(hi, hi);
            SplitCollapsEnabled &= IsSplit;
        }

        /// <summary>
        /// Maps a raw volume to the slider range: 0 becomes -1, and any other value v becomes (v -
        /// 1) / 254 clamped to 0..1. For example, 1 gives 0, 128 gives 0.5, 255 gives 1, and 300 is
        /// clamped to 1.
        /// </summary>
        private float ConvertVolumeToFloat(int volume)
        {
            return volume == 0 ? -1.0f : Math.Max(0, Math.Min(1, (volume - 1) / 254.0f));
        }

        /// <summary>
        /// Recomputes at once, and again with force three seconds after the last change, so that a
        /// mismatch between the sides can split the pair.
        /// </summary>
        internal override void ProgramSelectionChanged(object source, EventArgs args)
        {
            base.ProgramSelectionChanged(source, args);

            AdjustVolumes();
            ScheduleVolumeDifferent();
        }

        /// <summary>
        /// A program change made on the instrument only schedules the forced recompute; no
        /// immediate update runs here.
        /// </summary>
        internal override void SelectedProgramChangedFromHI(IHearingInstrument hearingInstrument)
        {
            base.SelectedProgramChangedFromHI(hearingInstrument);

            ScheduleVolumeDifferent();
        }

        /// <summary>
        /// Connectivity, battery, microphone volume and program-list changes each call base first
        /// and then recompute immediately, without force.
        /// </summary>
        internal override void ConnectivityChanged(IHearingInstrument hearingInstrument)
        {
            base.ConnectivityChanged(hearingInstrument);

            AdjustVolumes();
        }

        internal override void BatteryChargingStateChanged(IHearingInstrument instrument)
        {
            base.BatteryChargingStateChanged(instrument);

            AdjustVolumes();
        }

        internal override void MicrophoneVolumeChanged(IHearingInstrument hearingInstrument)
        {
            base.MicrophoneVolumeChanged(hearingInstrument);

            AdjustVolumes();
        }

        internal override void AvailableProgramCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.AvailableProgramCollectionChanged(sender, e);

            AdjustVolumes();
        }
    }
}
