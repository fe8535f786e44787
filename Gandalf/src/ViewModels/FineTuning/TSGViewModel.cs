/*
 * Holds the tinnitus sound part of the fine-tuning screen. It owns its labels, the natural-sounds,
 * noise and amplitude child view models (each receives this instance as owner), and a volume
 * slider pair built through IoC. ReflectUI is the sync point. It picks one program to represent
 * the system, decides whether the controls are enabled, selects the children's buttons from
 * current feature values, and builds the TSGControlVisible flag set. It then sets summary label
 * texts and colours from those selections and pushes current and default cutoff frequencies into
 * the noise model.
 */
using Gandalf.Classes;
using Gandalf.Favorites;
using Gandalf.Managers;
using Gandalf.Managers.VolumeManager;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.FineTuning.DAO;

using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

using CyveZo.App.Model;
using static CyveZo.App.Model.HearingInstrumentCheckerJSON;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf;

using System.Linq;

namespace Gandalf.ViewModels.FineTuning
{
    // this class represents the view model for TSG model
    public class TSGViewModel : TSGCommonViewModel 
    {
        private LabelViewModel amplitudeLabel;
        private LabelViewModel noiseLabel;
        private LabelViewModel soundsLabel;
        private LabelViewModel volumeLabel;
        private LabelViewModel selectedFeatureLabel;
        private LabelViewModel selectedFeatureValueLabel;

        private LabelViewModel notAvailable;
        private bool notAvailableVisible;

        private TSGAmplitudeViewModel amplitude;
        private TSGControlVisible visibleControls;
        private TSGNaturalSoundsViewModel naturalSounds;
        private TSGNoiseViewModel noiseModel;
        private bool enabled = true;
        private TsgSliderPairViewModel tsgVolumeSliderPair;

        private FineTuningViewModel owner;

        public TSGViewModel(FineTuningViewModel owner, ITracker tracker)
        {
            // Must be set first: the noise child reads Owner.hearingModel from inside its
            // constructor.
            this.owner = owner;

            this.AmplitudeLabel = new LabelViewModel
            {
                FontStyle = SharedThemeManager.DarkTheme.FontStyles.BodyLeft,
                Text = new StringsIds(nameof(global::Resources.Strings.FavoritesDetailsTsgWhiteNoise))
            };

            // Starts with an empty text id; nothing in this class assigns it later.
            this.NoiseLabel = new LabelViewModel();
            this.NoiseLabel.FontStyle = SharedThemeManager.DarkTheme.FontStyles.BodyLeft;
            this.NoiseLabel.Text = new StringsIds();

            this.SoundsLabel = new LabelViewModel
            {
                FontStyle = SharedThemeManager.DarkTheme.FontStyles.BodyLeft,
                Text = new StringsIds(nameof(global::Resources.Strings.TsgNatucyveZosNatucyveZoTabTitle))
            };

            this.VolumeLabel = new LabelViewModel
            {
                FontStyle = SharedThemeManager.DarkTheme.FontStyles.BodyLeft,
                Text = new StringsIds(nameof(global::Resources.Strings.SliderLabelTsgVolume))
            };
            VolumeLabel.NormalColor = PelnoDor.WhiteColor;
            // Same font as the body style but at 80% of its size; ReflectUI later replaces or
            // clears the text.
            this.SelectedFeatureLabel = new LabelViewModel
            {
                FontStyle =
                         new FontStyle()
                         {
                             Name = SharedThemeManager.DarkTheme.FontStyles.BodyLeft.Name,
                             Weight = SharedThemeManager.DarkTheme.FontStyles.BodyLeft.Weight,
                             Size = SharedThemeManager.DarkTheme.FontStyles.BodyLeft.Size * 0.8f,
                             TextColor = SharedThemeManager.DarkTheme.FontStyles.BodyLeft.TextColor
                         },
                Text = new StringsIds(nameof(global::Resources.Strings.TsgFrequencyModulationPitchLabel))
            };
            // Fixed 20pt font in the common font with white text, initially showing the "no
            // variation" title.
            this.SelectedFeatureValueLabel = new LabelViewModel
            {
                FontStyle =
                         new FontStyle()
                         {
                             Name = global::Resources.CommonConfig.FontName,
                             Weight = "",
                             Size = 20f,
                             TextColor = PelnoDor.WhiteColor
                         },
                Text = new StringsIds(nameof(global::Resources.Strings.TsgWhiteNoiseVariationsNone))
            };

            // Assigned to the field directly, so no change notification is raised during
            // construction.
            this.notAvailable = new LabelViewModel
            {
                Text = new StringsIds(nameof(global::Resources.Strings.TsgTitleNoSupport)),
                FontStyle = SharedThemeManager.DarkTheme.FontStyles.CaptionCentered,
                NormalColor = SharedThemeManager.DarkTheme.Background3
            };

            // Natural sounds is created before noise; the noise click command later reaches it
            // through this owner.
            this.NaturalSounds = new TSGNaturalSoundsViewModel(this, tracker);
            this.Noise = new TSGNoiseViewModel(this, tracker);
            this.Amplitude = new TSGAmplitudeViewModel(this, tracker);

            // IoCConstruct fills the constructor's volume manager and home provider from the
            // container; Refresh then chooses split or unified sliders.
            TsgVolumeSliderPair = Mvx.IoCProvider.IoCConstruct<TsgSliderPairViewModel>();
            TsgVolumeSliderPair.Refresh();
        }

        public FineTuningViewModel Owner
        {
            get { return this.owner; }
        }

        public bool Enabled
        {
            get { return this.enabled; }
            internal set { this.SetProperty(ref this.enabled, value); }
        }

        public LabelViewModel NotAvailable
        {
            get { return this.notAvailable; }
            internal set { this.SetProperty(ref this.notAvailable, value); }
        }

        public bool NotAvailableVisible
        {
            get { return this.notAvailableVisible; }
            internal set { this.SetProperty(ref this.notAvailableVisible, value); }
        }

        public LabelViewModel SelectedFeatureLabel
        {
            get { return this.selectedFeatureLabel; }
            internal set { this.SetProperty(ref this.selectedFeatureLabel, value); }
        }
        public LabelViewModel SelectedFeatureValueLabel
        {
            get { return this.selectedFeatureValueLabel; }
            internal set { this.SetProperty(ref this.selectedFeatureValueLabel, value); }
        }

        public LabelViewModel AmplitudeLabel
        {
            get { return this.amplitudeLabel; }
            internal set { this.SetProperty(ref this.amplitudeLabel, value); }
        }

        public LabelViewModel NoiseLabel
        {
            get { return this.noiseLabel; }
            internal set { this.SetProperty(ref this.noiseLabel, value); }
        }

        public LabelViewModel SoundsLabel
        {
            get { return this.soundsLabel; }
            internal set { this.SetProperty(ref this.soundsLabel, value); }
        }

        public TSGNaturalSoundsViewModel NaturalSounds
        {
            get { return this.naturalSounds; }
            internal set { this.SetProperty(ref this.naturalSounds, value); }
        }

        public TSGNoiseViewModel Noise
        {
            get => this.noiseModel ;
            internal set => this.SetProperty(ref this.noiseModel, value);
        }

        public TSGAmplitudeViewModel Amplitude
        {
            get { return this.amplitude; }
            internal set { this.SetProperty(ref this.amplitude, value); }
        }

        public LabelViewModel VolumeLabel
        {
            get { return this.volumeLabel; }
            internal set { this.SetProperty(ref this.volumeLabel, value); }
        }

        /// <summary>
        /// Raises a change only when a different instance is assigned.
        /// </summary>
        public TsgSliderPairViewModel TsgVolumeSliderPair { get => tsgVolumeSliderPair; set { if (tsgVolumeSliderPair != value) { this.tsgVolumeSliderPair = value; RaisePropertyChanged(() => TsgVolumeSliderPair); } } }

        /// <summary>
        /// Call this whenever the hearing system or its programs change so that the controls match
        /// the devices. Every child's Enabled flag and VisibleControls are recomputed on each call.
        /// </summary>
        public void ReflectUI(IHearingSystem system)
        {
            IHearingInstrument instrument = system.GetHearingInstrumentWithBestAvailableState();

            IProgram program = instrument.SelectedProgram;
            // Falls back to the best instrument's program, but the first connected instrument with
            // TSG enabled wins. For example, if the best instrument has TSG off and the other
            // connected side has it on, the other side's program is used.
            IProgram unifiedProgram = program;
            foreach (IHearingInstrument hi in system.GetConnectedHearingInstruments())
            {
                if (hi.SelectedProgram.TSGEnabled == true)
                {
                    unifiedProgram = hi.SelectedProgram;
                    break;
                }
            }

            // Always false while the instruments are in two different programs; otherwise true
            // when the program has either the noise-with-variation or the natural-sounds feature
            // set.
            bool tinnitusFeatures = !this.owner.ProgramManager.IsHiInTwoDifferentPrograms() && (unifiedProgram.RequiredNoiseWithSoundVariationTinnitusManagerFeaturesEnabled() || unifiedProgram.RequiredNatucyveZosTinnitusManagerFeaturesEnabled());

            bool tsgSupport = tinnitusFeatures;

            if (tinnitusFeatures)
            {
                // Without connectivity issues, feature availability alone enables the controls.
                // With issues, the chosen program must also have TSG enabled and the best
                // instrument must be ON.
                if (system.AnyConnectivityIssues())
                {
                    tsgSupport = unifiedProgram.TSGEnabled && instrument.State == HearingInstrumentState.ON;
                }
            }

            // The chained assignment gives the three children and this view model the same enabled
            // state.
            NaturalSounds.Enabled = Amplitude.Enabled = Noise.Enabled = this.Enabled = tsgSupport;

            // The not-available notice shows only when the controls are disabled and some
            // instrument is connected.
            NotAvailableVisible = !this.Enabled && this.owner.HearingSystem.GetConnectedHearingInstrument() != null;

            // Either descriptor is null when the program lacks that feature.
            var naturalSounds = unifiedProgram.GetFeatureDescriptorForFeatureWithName("Tsg.NaturalSound");
            var amplitude = unifiedProgram.GetFeatureDescriptorForFeatureWithName("Tsg.AmplitudeModulationAttenuation");

            // Noise and both frequency sliders are always part of the flag set.
            TSGControlVisible visibleControl = TSGControlVisible.Noise | TSGControlVisible.LowFrequence | TSGControlVisible.HighFrequence;

            var isDooku = system.GetHearingInstrumentWithBestAvailableState().Info.IsAtLeastDooku;

            bool hasNaturalSound = naturalSounds != null || isDooku;
            bool hasAmplitudemodulation = amplitude != null || isDooku;
            // At least Dooku, both features count as present. Otherwise, natural sounds needs a
            // descriptor whose default value is not "Off", and amplitude modulation is assumed
            // exactly when natural sounds is not. For example, a default of "Off" gives no natural
            // sounds but does give amplitude modulation.
            if (!isDooku)
            {
                hasNaturalSound = naturalSounds != null && unifiedProgram.GetDefaultFeatureValueNameForFeatureWithName(naturalSounds.Name) != "Off";
                hasAmplitudemodulation = !hasNaturalSound;
            }

            if (hasNaturalSound && tinnitusFeatures)
            {
                visibleControl |= TSGControlVisible.NatucyveZos;

                // Selects the natural sound button from the unified feature's current value;
                // without the feature, "Off" is selected instead.
                NaturalSounds.SelectedButton(unifiedProgram.GetCurrentFeatureValueNameForFeatureWithName("Tsg.NaturalSound.Unified"), false);
            }
            else
            {
                NaturalSounds.SelectedButton("Off", false);
            }

            if (this.Enabled)
            {
                // Both branches add the amplitude flag. This one uses level buttons and selects
                // the current attenuation value. The other switches to on/off mode and selects
                // "Off". Either way, it selects nothing while a natural sound button is already
                // chosen.
                if (hasAmplitudemodulation && tinnitusFeatures)
                {
                    visibleControl |= TSGControlVisible.AmplitudeModulation;

                    Amplitude.OnOffMode = false;

                    this.AmplitudeLabel.Text = new StringsIds(nameof(global::Resources.Strings.FavoritesDetailsTsgWhiteNoise));

                    if (!NaturalSounds.Buttons.Any(e => e.Selected))
                        Amplitude.SelectedButton(unifiedProgram.GetCurrentFeatureValueNameForFeatureWithName("Tsg.AmplitudeModulationAttenuation"), false);
                }
                else
                {
                    visibleControl |= TSGControlVisible.AmplitudeModulation;

                    Amplitude.OnOffMode = true;

                    this.AmplitudeLabel.Text = new StringsIds(nameof(global::Resources.Strings.TsgNatucyveZosWhiteNoiseTabTitle));

                    if (!NaturalSounds.Buttons.Any(e => e.Selected))
                        Amplitude.SelectedButton("Off", false);
                }
            }
            else
            {
                // When disabled, both summary labels are blanked.
                SelectedFeatureLabel.Text = new StringsIds();
                SelectedFeatureValueLabel.Text = new StringsIds();
            }

            // The volume flag can also be added later under the same check, if the device is at
            // least Dooku and tinnitus features are available.
            if (isDooku && !HearingInstrumentCheckerData.TSGVolumeDisabled && Enabled)
            {
                visibleControl |= TSGControlVisible.VolumeControl;
            }

            // Natural sounds is handled before amplitude, so if both have a selected button, the
            // amplitude texts below overwrite these. A value missing from the lookup leaves the
            // value label as it was.
            TSGButtonViewModel button = NaturalSounds.Buttons.FirstOrDefault(a => a.Selected);
            if (this.Enabled && button != null)
            {
                this.SoundsLabel.NormalColor = PelnoDor.WhiteColor;
                this.SelectedFeatureLabel.Text = new StringsIds(nameof(global::Resources.Strings.TsgNatucyveZosNatucyveZoTabTitle));
                if (NatucyveZosUnifiedValueToTitle.ContainsKey(button.Value))
                {
                    SelectedFeatureValueLabel.Text = NatucyveZosUnifiedValueToTitle[button.Value];
                }
            }
            else
            {
                this.SoundsLabel.NormalColor = SharedThemeManager.DarkTheme.FontStyles.BodyLeft.TextColor;
            }

            TSGAmplitudeButtonViewModel amplitudeButton = Amplitude.Buttons.FirstOrDefault(a => a.Selected);
            if (this.Enabled && amplitudeButton != null)
            {
                this.AmplitudeLabel.NormalColor = PelnoDor.WhiteColor;
                this.SelectedFeatureLabel.Text = new StringsIds(nameof(global::Resources.Strings.TsgNatucyveZosWhiteNoiseTabTitle));
                // In on/off mode there is no level to show, so the value label is cleared.
                if (Amplitude.OnOffMode)
                {
                    SelectedFeatureValueLabel.Text = new StringsIds();
                }
                else if (AmplitudeModulationValueToTitle.ContainsKey(amplitudeButton.Value))
                {
                    SelectedFeatureValueLabel.Text = AmplitudeModulationValueToTitle[amplitudeButton.Value];
                }
            }
            else
            {
                this.AmplitudeLabel.NormalColor = SharedThemeManager.DarkTheme.FontStyles.BodyLeft.TextColor;
            }

            // Current cutoffs come from the chosen program; a value not in the active step list
            // yields a null selection.
            Noise.SetLeftValue(unifiedProgram.GetCurrentFeatureValueNameForFeatureWithName("Tsg.HighpassCutoffFrequency"));
            Noise.SetRightValue(unifiedProgram.GetCurrentFeatureValueNameForFeatureWithName("Tsg.LowpassCutoffFrequency"));

            string leftDefault = unifiedProgram.GetDefaultFeatureValueNameForFeatureWithName("Tsg.HighpassCutoffFrequency");
            string rightDefault = unifiedProgram.GetDefaultFeatureValueNameForFeatureWithName("Tsg.LowpassCutoffFrequency");
            var favorite = this.owner.ProgramManager.Favorite;
            // An active favorite's stored cutoffs replace the program defaults.
            if (favorite != null)
            {
                leftDefault = favorite.HighpassCutoffFrequency;
                rightDefault = favorite.LowpassCutoffFrequency;
            }
            Noise.SetDefaultLeftValue(leftDefault);
            Noise.SetDefaultRightValue(rightDefault);

            // This check uses the best instrument's own Info and also requires tinnitus features;
            // OR-ing the flag again when the earlier check already set it changes nothing.
            if (instrument.Info.IsAtLeastDooku && tinnitusFeatures && !HearingInstrumentCheckerData.TSGVolumeDisabled && Enabled)
            {
                visibleControl |= TSGControlVisible.VolumeControl;
            }

            // The finished flag set is published in one assignment, so bindings see only the final
            // combination.
            this.VisibleControls = visibleControl;

            // Noise counts as selected whenever an amplitude button is selected, which makes
            // Noise.Amplitude report its stored value instead of 0.
            Noise.Selected = amplitudeButton != null;
        }


        public TSGControlVisible VisibleControls
        {
            get { return this.visibleControls; }
            internal set { this.SetProperty(ref this.visibleControls, value); }
        }
    }
}
