/*
 * Shows a favorite's tinnitus settings on display-only controls: two frequency step indicators,
 * amplitude modulation buttons and natural sound buttons. The constructor builds all labels,
 * indicators and button groups once, and their buttons stay non-interactive. ReflectFromFavorite
 * resolves the favorite's program on the best-state instrument and fills sections only when that
 * program has enabled high-level tinnitus manager features. Natural sounds take precedence over
 * amplitude modulation. The frequency pair is filled only when both cutoffs are stored and natural
 * sounds is off or blank. Each filled section adds a TSGControlVisible flag, and the combined
 * flags become Visibility at the end.
 */
using System.Collections.Generic;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.FineTuning;
using MvvmCross;
using MvvmCross.ViewModels;
using CyveZo.App.Model;
using CyveZo.App.Tracking;

namespace Gandalf.ViewModels.Favorites
{
    public class TSGFavoriteDetailsViewModel : MvxViewModel
    {
        LabelViewModel headline;

        TSGControlVisible visibility;

        LabelViewModel lowFrequencyLabel;
        LabelViewModel lowFrequencyValueLabel;
        StepIndicator lowFrequency;

        LabelViewModel highFrequencyLabel;
        LabelViewModel highFrequencyValueLabel;
        StepIndicator highFrequency;

        LabelViewModel amplitudeLabel;
        LabelViewModel amplitudeValueLabel;
        TSGAmplitudeViewModel amplitude;

        LabelViewModel natucyveZoLabel;
        LabelViewModel natucyveZoValueLabel;
        TSGNaturalSoundsViewModel natucyveZos;
        private readonly ITracker _tracker;

        public TSGFavoriteDetailsViewModel(ITracker tracker)
        {
            // No section is visible until ReflectFromFavorite has run.
            visibility = TSGControlVisible.None;

            headline = new LabelViewModel
            {
                Text = new Classes.StringsIds("FineTuneSwitchButtonTitleTinnitusManager"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft
            };
            SetupFrequency();
            SetupAmplitudeModulation();
            SetupNatucyveZos();
            _tracker = tracker;
        }

        void SetupFrequency()
        {
            lowFrequencyLabel = new LabelViewModel
            {
                Text = new Classes.StringsIds("FavoritesDetailsTsgLowpassCutoffFreq"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter
            };
            lowFrequencyValueLabel = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter
            };
            lowFrequency = new StepIndicator();

            highFrequencyLabel = new LabelViewModel
            {
                Text = new Classes.StringsIds("FavoritesDetailsTsgHighpassCutoffFreq"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter
            };
            highFrequencyValueLabel = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter
            };
            highFrequency = new StepIndicator();
        }

        void SetupAmplitudeModulation()
        {
            amplitudeLabel = new LabelViewModel
            {
                Text = new Classes.StringsIds("TsgFrequencyModulationSoundVariationLabel"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter
            };
            amplitudeValueLabel = new LabelViewModel
            {
                Text = new Classes.StringsIds("TsgFrequencyModulationPitchLabel"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter
            };

            // The buttons take the theme element color and are Enabled but not Interactive.
            // ReflectFromFavorite later changes only their Selected flags to show the favorite's
            // value.
            amplitude = new TSGAmplitudeViewModel(null, _tracker);
            foreach (TSGAmplitudeButtonViewModel button in amplitude.Buttons)
            {
                button.NormalColor = SharedThemeManager.LightTheme.Element;
                button.Enabled = true;
                button.Interactive = false;
            }
        }

        void SetupNatucyveZos()
        {
            natucyveZoLabel = new LabelViewModel
            {
                Text = new Classes.StringsIds("FavoritesDetailsTsgNatucyveZos"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter
            };
            NatucyveZoValueLabel = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter
            };

            // Prepared the same way as the amplitude buttons: themed, enabled and non-interactive.
            natucyveZos = new TSGNaturalSoundsViewModel(null, _tracker);
            foreach (TSGButtonViewModel button in natucyveZos.Buttons)
            {
                button.NormalColor = SharedThemeManager.LightTheme.Element;
                button.Enabled = true;
                button.Interactive = false;
            }
        }

        public TSGControlVisible Visibility
        {
            get => visibility;
            set => SetProperty(ref visibility, value);
        }

        public LabelViewModel Headline
        {
            get => headline;
            set => SetProperty(ref headline, value);
        }

        #region Low frequency

        public LabelViewModel LowFrequencyLabel
        {
            get => lowFrequencyLabel;
            set => SetProperty(ref lowFrequencyLabel, value);
        }

        public LabelViewModel LowFrequencyValueLabel
        {
            get => lowFrequencyValueLabel;
            set => SetProperty(ref lowFrequencyValueLabel, value);
        }

        public StepIndicator LowFrequency
        {
            get => lowFrequency;
            set => SetProperty(ref lowFrequency, value);
        }
        #endregion

        #region High frequency

        public LabelViewModel HighFrequencyLabel
        {
            get => highFrequencyLabel;
            set => SetProperty(ref highFrequencyLabel, value);
        }

        public LabelViewModel HighFrequencyValueLabel
        {
            get => highFrequencyValueLabel;
            set => SetProperty(ref highFrequencyValueLabel, value);
        }

        public StepIndicator HighFrequency
        {
            get => highFrequency;
            set => SetProperty(ref highFrequency, value);
        }
        #endregion

        #region Amplitude modulation

        public LabelViewModel AmplitudeLabel
        {
            get => amplitudeLabel;
            set => SetProperty(ref amplitudeLabel, value);
        }

        public LabelViewModel AmplitudeValueLabel
        {
            get => amplitudeValueLabel;
            set => SetProperty(ref amplitudeValueLabel, value);
        }

        public TSGAmplitudeViewModel Amplitude
        {
            get => amplitude;
            set => SetProperty(ref amplitude, value);
        }

        #endregion Amplitude modulation

        #region Nature Sounds

        public LabelViewModel NatucyveZoValueLabel
        {
            get => natucyveZoValueLabel;
            set => SetProperty(ref natucyveZoValueLabel, value);
        }

        public LabelViewModel NatucyveZoLabel
        {
            get => natucyveZoLabel;
            set => SetProperty(ref natucyveZoLabel, value);
        }

        public TSGNaturalSoundsViewModel NatucyveZo
        {
            get => natucyveZos;
            set => SetProperty(ref natucyveZos, value);
        }
        #endregion Nature Sounds

        internal void ReflectFromFavorite(Gandalf.Favorites.Favorite favorite)
        {
            // Flags are ORed in as each section qualifies, so several sections can be visible at
            // once.
            TSGControlVisible visible = TSGControlVisible.None;

            IHearingInstrument instrument = Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem.GetHearingInstrumentWithBestAvailableState();
            IProgram baseProgram = instrument.GetProgramForIndex((ProgramIndex)favorite.ProgramIndex);
            // When this is false, every section is skipped and Visibility ends up None.
            if (baseProgram.AnyEnabledHighLevelTinnitusManagerFeatures())
            {
                string lowPassValue = favorite.LowpassCutoffFrequency;
                string highPassValue = favorite.HighpassCutoffFrequency;
                string natucyveZoValue = favorite.NatucyveZosUnified;
                string amplitudeValue = favorite.AmplitudeModulation;

                // Natural sounds are skipped when the value is "Off" or blank, or when the program
                // has no default for Tsg.NaturalSound. Because the amplitude check is an else-if,
                // it runs only when this branch is skipped.
                if (natucyveZoValue != "Off" && !string.IsNullOrWhiteSpace(natucyveZoValue) && baseProgram.GetDefaultFeatureValueNameForFeatureWithName("Tsg.NaturalSound") != null)
                {
                    visible |= TSGControlVisible.NatucyveZos;

                    foreach (TSGButtonViewModel button in natucyveZos.Buttons)
                    {
                        // At most one button matches the stored value; if none matches, no button
                        // is selected. Every button's background image is cleared.
                        button.Selected = natucyveZoValue == button.Value;
                        button.BackgroundImage = "";
                    }

                    TSGNaturalSoundsViewModel.FindFeatureForValue(natucyveZoValue);

                    natucyveZoValueLabel.Text = new Classes.StringsIds();
                }
                else if (!string.IsNullOrWhiteSpace(amplitudeValue) && baseProgram.GetDefaultFeatureValueNameForFeatureWithName("Tsg.AmplitudeModulationAttenuation") != null)
                {
                    // Reached only when natural sounds were not shown, so a favorite never shows
                    // both natural sounds and amplitude modulation.
                    visible |= TSGControlVisible.AmplitudeModulation;

                    foreach (TSGAmplitudeButtonViewModel button in amplitude.Buttons)
                    {
                        button.Selected = amplitudeValue == button.Value;
                    }

                    // The label text is looked up in ValueToLabelKey using the stored amplitude
                    // value as the key.
                    amplitudeValueLabel.Text = TSGAmplitudeViewModel.ValueToLabelKey[amplitudeValue];
                }

                // This check does not depend on whether the amplitude section was shown, so the
                // frequency pair can appear together with amplitude modulation but never with
                // natural sounds.
                if (!string.IsNullOrWhiteSpace(lowPassValue) && !string.IsNullOrWhiteSpace(highPassValue) &&
                    (natucyveZoValue == "Off" || string.IsNullOrWhiteSpace(natucyveZoValue)))
                {
                    // The frequency table is chosen by the instrument's IsDooku gain flag, so step
                    // counts and indices differ between the two tables.
                    List<TSGFrequenceValue> baseline = instrument.GainInfo.IsDooku ?
                        TSGNoiseViewModel.TSGFrequencyValuesDooku :
                        TSGNoiseViewModel.TSGFrequencyValuesP6;
                    visible |= TSGControlVisible.LowFrequence;
                    visible |= TSGControlVisible.HighFrequence;

                    // Entries marked Both appear in both lists. For example, a table [Left a, Both
                    // b, Right c] gives availableLeft [a,b] and availableRight [b,c].
                    var availableLeft = baseline.FindAll(e => e.Side == TSGFrequenceSide.Left || e.Side == TSGFrequenceSide.Both);
                    var availableRight = baseline.FindAll(e => e.Side == TSGFrequenceSide.Right || e.Side == TSGFrequenceSide.Both);

                    string highDefault = baseProgram.GetDefaultFeatureValueNameForFeatureWithName("Tsg.HighpassCutoffFrequency");
                    string lowDefault = baseProgram.GetDefaultFeatureValueNameForFeatureWithName("Tsg.LowpassCutoffFrequency");

                    // FindIndex returns -1 when the stored value is not in the table, and the
                    // value label below is then left empty.
                    int selectedHigh = availableLeft.FindIndex(e => e.Value == highPassValue);
                    int selectedLow = availableRight.FindIndex(e => e.Value == lowPassValue);

                    // Program defaults are looked up in the same filtered lists as the stored
                    // values. The high-pass indicator uses the Left/Both list and the low-pass
                    // indicator the Right/Both list. With the lists above, a high-pass value b
                    // gives step 1.
                    int defaultHigh = availableLeft.FindIndex(e => e.Value == highDefault);
                    int defaultLow = availableRight.FindIndex(e => e.Value == lowDefault);

                    // Steps equals the filtered list length, so every index found above falls
                    // within 0..Steps-1 or is -1.
                    highFrequency.Steps = availableLeft.Count;
                    highFrequency.SelectedStep = selectedHigh;
                    highFrequency.DefaultStep = defaultHigh;
                    highFrequencyValueLabel.Text = selectedHigh >= 0 ? new Classes.StringsIds(availableLeft[selectedHigh].ValueKey) : new Classes.StringsIds();

                    lowFrequency.Steps = availableRight.Count;
                    lowFrequency.SelectedStep = selectedLow;
                    lowFrequency.DefaultStep = defaultLow;
                    lowFrequencyValueLabel.Text = selectedLow >= 0 ? new Classes.StringsIds(availableRight[selectedLow].ValueKey) : new Classes.StringsIds();

                    // Points each indicator's title and value title at the label view models built
                    // in SetupFrequency, so the indicators and the view share the same label
                    // instances.
                    lowFrequency.ValueTitle = lowFrequencyValueLabel;
                    lowFrequency.Title = lowFrequencyLabel;
                    highFrequency.ValueTitle = highFrequencyValueLabel;
                    highFrequency.Title = highFrequencyLabel;
                }
            }

            // Assigned once after all branches, so at most one change notification carries the
            // combined flags.
            Visibility = visible;
        }
    }
}
