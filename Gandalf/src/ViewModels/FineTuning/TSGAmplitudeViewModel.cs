/*
 * Builds the amplitude buttons, either four levels (Off, Mild, Moderate, Strong) or a single "Off"
 * button in on/off mode, and handles a click on one of them. A click runs inside the owner's
 * DelayHearingUpdates batch: it deselects the owner's natural-sound buttons, selects the clicked
 * amplitude button, copies its amplitude into the owner's Noise and, by default, writes the value
 * name to every instrument of the current hearing system. It then updates the owner's labels.
 * Changing OnOffMode throws away the button list and builds a new one, so any earlier selection is
 * lost.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.Attributes;
using Newtonsoft.Json;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using MvvmCross;
using CyveZo.App.Tracking.Gandalf.Extensions;
using Gandalf.ViewModels.FineTuning.DAO;
using Gandalf.Services;
using Gandalf.ViewModels.FineTuning;


namespace Gandalf.ViewModels.FineTuning
{
    public class TSGAmplitudeViewModel : TSGCommonViewModel
    {
        public const float TsgAmplitudeOff = 0f;
        public const float TsgAmplitudeMild = 0.266f;
        public const float TsgAmplitudeModerate = 0.522f;
        public const float TsgAmplitudeStrong = 0.8f;

        /// <summary>
        /// Keys are the value names that are written to the instruments'
        /// "Tsg.AmplitudeModulationAttenuation" feature. Create looks up both this table and
        /// AmplitudeModulationValueToTitle, so a name must appear in both.
        /// </summary>
        public static readonly Dictionary<string, float> ValueToAmplitude = new Dictionary<string, float>
{
{"Off",     TsgAmplitudeOff},
{"Mild",    TsgAmplitudeMild},
{"Moderate",TsgAmplitudeModerate},
{"Strong",  TsgAmplitudeStrong}
};

        public static readonly Dictionary<string, StringsIds> ValueToLabelKey = new Dictionary<string, StringsIds>
{
{"Off",     new StringsIds("FavoritesDetailsTsgModulationValueOff")},
{"Mild",    new StringsIds("FavoritesDetailsTsgModulationValueMild")},
{"Moderate",new StringsIds("FavoritesDetailsTsgModulationValueModerate")},
{"Strong",  new StringsIds("FavoritesDetailsTsgModulationValueStrong")}
};

        private readonly ITracker _tracker;
        TSGViewModel owner;
        private bool onOffMode = false;

        /// <summary>
        /// The buttons are built before the tracker is stored. This order works because the tracker
        /// is only read later, inside a button's click command.
        /// </summary>
        public TSGAmplitudeViewModel(TSGViewModel owner, ITracker tracker)
        {
            this.owner = owner;                 
            CreateAmplitureButtons();
            this._tracker = tracker;
        }

        /// <summary>
        /// Combines one value name with its amplitude and its title from the inherited table. For
        /// example, "Mild" gives Amplitude 0.266 and the "TsgWhiteNoiseVariationsSlight" title. A
        /// name missing from either dictionary throws KeyNotFoundException.
        /// </summary>
        public static TSGAmplitudeDAO Create(string featureValueName)
        {
            return new TSGAmplitudeDAO
            {
                Value = featureValueName,
                Amplitude = TSGAmplitudeViewModel.ValueToAmplitude[featureValueName],
                Title = TSGAmplitudeViewModel.AmplitudeModulationValueToTitle[featureValueName]
            };
        }

        void CreateAmplitureButtons()
        {
            // Assigns a new collection instead of clearing the old one, so SetProperty notifies
            // bindings of the swap. Every new button starts unselected and copies the current
            // enabled field.
            this.Buttons = new ObservableCollection<TSGAmplitudeButtonViewModel>();
            if (this.OnOffMode)
            {
                var featuresOnOrOff = new TSGAmplitudeDAO[]
                {
                    Create("Off")
                };

                foreach (var itemslot in featuresOnOrOff)
                {
                    this.Buttons.Add(CreateAmplitudeButton(itemslot.Title, itemslot.Amplitude, itemslot.Value));
                }
                // Index 0 exists because exactly one button was added just above.
                this.Buttons[0].AmplitudeIconName = "icon_white_noise";
            }
            else
            {
                var features = new TSGAmplitudeDAO[]
                {
                    Create("Off"),
                    Create("Mild"),
                    Create("Moderate"),
                    Create("Strong")
                };

                foreach (var itemslot in features)
                {
                    this.Buttons.Add(CreateAmplitudeButton(itemslot.Title, itemslot.Amplitude, itemslot.Value));
                }
            }
        }


        ObservableCollection<TSGAmplitudeButtonViewModel> buttons;
        public ObservableCollection<TSGAmplitudeButtonViewModel> Buttons
        {
            get { return buttons; }
            set
            {
                SetProperty(ref buttons, value);
            }
        }

        public bool OnOffMode
        {
            get { return onOffMode; }
            set
            {
                // SetProperty returns false when the value is unchanged, so setting the same mode
                // again does not rebuild or reset the buttons.
                if (SetProperty(ref onOffMode, value))
                {
                    CreateAmplitureButtons();
                }
            }
        }

        /// <summary>
        /// Does nothing while Enabled is false. Pass writeToHI false to update only the UI state
        /// and the owner's Noise without touching the instruments.
        /// </summary>
        internal void SelectedButton(string value, bool writeToHI = true)
        {
            if (this.Enabled)
            {
                owner.Owner.DelayHearingUpdates(() =>
                {
                    // Amplitude and natural-sound selections exclude each other, so picking an
                    // amplitude always clears every natural-sound button first.
                    foreach (var natucyveZoButton in this.owner.NaturalSounds.Buttons)
                    {
                        natucyveZoButton.Selected = false;
                    }

                    foreach (var amplitudeButton in this.Buttons)
                    {
                        if (amplitudeButton.Value == value)
                        {
                            // The amplitude write and the instrument writes happen only when the
                            // button changes from unselected to selected. Clicking "Mild" while it
                            // is already selected sends nothing to the instruments, but the labels
                            // below are still refreshed.
                            if (amplitudeButton.Selected == false)
                            {
                                amplitudeButton.Selected = true;
                                owner.Noise.Amplitude = amplitudeButton.Amplitude;

                                if (writeToHI)
                                {
                                    foreach (var hi in Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem.Instruments)
                                    {
                                        // Each instrument's natural-sound feature is set to "Off"
                                        // before the amplitude value is set, so the instrument
                                        // matches the UI state where only an amplitude is
                                        // selected.
                                        hi.SelectedProgram.SetCurrentFeatureValueForFeatureWithName("Tsg.NaturalSound.Unified", "Off", false);
                                        hi.SelectedProgram.SetCurrentFeatureValueForFeatureWithName("Tsg.AmplitudeModulationAttenuation", value, true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            amplitudeButton.Selected = false;
                        }
                    }

                    // This is null when no button matches the value. For example, "Mild" in on/off
                    // mode matches nothing because only "Off" exists. In that case every button
                    // ends up deselected and the labels keep their previous text.
                    var selectedButton = Buttons.FirstOrDefault(a => a.Selected);


                    if (selectedButton != null)
                    {
                        owner.AmplitudeLabel.NormalColor = PelnoDor.WhiteColor;
                        owner.SoundsLabel.NormalColor = SharedThemeManager.DarkTheme.FontStyles.BodyLeft.TextColor;
                        owner.SelectedFeatureLabel.Text = new StringsIds("TsgNatucyveZosWhiteNoiseTabTitle");

                        if (OnOffMode)
                        {
                            // On/off mode shows no value text, so the label gets an empty
                            // StringsIds.
                            owner.SelectedFeatureValueLabel.Text = new StringsIds();
                        }
                        else
                        {
                            if (AmplitudeModulationValueToTitle.ContainsKey(selectedButton.Value))
                                owner.SelectedFeatureValueLabel.Text = AmplitudeModulationValueToTitle[selectedButton.Value];
                        }
                    }
                });
            }
        }


        bool enabled = true;
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (SetProperty(ref enabled, value))
                {
                    // Propagates to each existing button only on a real change. Buttons created
                    // later copy the field instead.
                    foreach (var button in this.buttons)
                    {
                        button.Enabled = value;
                    }
                }
            }
        }

        TSGAmplitudeButtonViewModel CreateAmplitudeButton(StringsIds title, float amplitude, string unifiedValue)
        {
            var programManager = Mvx.IoCProvider.GetSingleton<IProgramManager>();
            // The click selects with instrument writes enabled, then reports the value to the
            // tracker. The report uses the current program index, cast to uint, and the
            // environment id read from the program manager at click time.
            return new TSGAmplitudeButtonViewModel
            {
                Title = title,
                DisabledColor = SharedThemeManager.DarkTheme.DividerSubtle,
                NormalColor = SharedThemeManager.DarkTheme.Brand,
                Enabled = enabled,
                Selected = false,
                Value = unifiedValue,
                Amplitude = amplitude,
                Click = new MvvmCross.Commands.MvxCommand(() => {
                    SelectedButton(unifiedValue);
                    _tracker.TSGEvent().SetSoundVariation((uint)programManager.GetCurrentSelectedProgramIndex().Value, programManager.GetCurrentSelectedEnvironmentID(), unifiedValue);
                })
            };
        }
    }
}
