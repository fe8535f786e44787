/*
 * Holds the smart adjustments offered for one environment, the one currently selected, and a
 * per-side undo snapshot filled by the manager's apply path. CheckIfInstrumentIsSelected
 * recomputes each definition's target values with the same volume curve and four-units-per-step
 * tone scaling as the apply path. It then compares them with what the connected instruments
 * report. ValidateSelection uses it to move SelectedDefinition to whichever definition the
 * instruments currently match.
 */
namespace Gandalf.Home.SmartAdjust
{
    using CyveZo.App.Common.Logging;
    using CyveZo.App.Model;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using static ObjectExtensions;

    public class SmartAdjustments : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<SmartAdjustments>();
        private SmartAdjustmentDefinition _selectedDefinition;
        public SmartAdjustments(int environmentID)
        {
            EnvironmentID = environmentID;
            Adjustments = new System.Collections.ObjectModel.ObservableCollection<SmartAdjustmentDefinition>();
        }
        /// <summary>
        /// The manager gives every entry it adds the same EnvironmentID, and reads the first
        /// entry's environment to decide whether a cached set is still valid.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<SmartAdjustmentDefinition> Adjustments { get; set; }
        public int EnvironmentID { get; set; }
        /// <summary>
        /// Snapshots taken before the first adjustment on each side; null means there is nothing to
        /// undo for that side.
        /// </summary>
        public SmartAdjustmentUndo Left { get; set; }
        public SmartAdjustmentUndo Right { get; set; }
        public SmartAdjustmentDefinition SelectedDefinition
        {
            get
            {
                return _selectedDefinition;
            }
            set
            {
                this.SetProperty(ref _selectedDefinition, value, null);
            }
        }

        public int SelectedDefinitionIndex
        {
            get
            {
                // Returns -1 when nothing is selected or the selection is not in Adjustments.
                return Adjustments.IndexOf(_selectedDefinition);
            }
        }

        private static bool CompareUIAndDefinition(IHearingInstrument instrument, float definition, Volume instrumentValue)
        {
            return CompareUIAndDefinition(instrument.DefaultMicrophoneVolume.CurrentVolume, definition, instrumentValue);
        }

        private static bool CompareUIAndDefinition(int defaultVolume, float definition, Volume instrumentValue)
        {
            // Applies the apply path's curve, then compares both values after mapping them to UI
            // steps, so a stored volume matches when it lands in the same UI step. A muted volume
            // never matches. Example: default 100 and definition -6 give 51, which is then
            // compared with the instrument's level in UI steps.
            var factor = definition / 6f;
            // The caller passes the default volume matching the output, as the apply path does.
            int v = defaultVolume;
            if (factor < 0)
            {
                v = (int)(1f + v * (12f + definition) / 12f);
            }
            else
            {
                v = (int)((255 - v) * factor + v);
            }

            return Utils.VolumeMapper.FromVolumeToUi(v) == Utils.VolumeMapper.FromVolumeToUi(instrumentValue.CurrentVolume) && !instrumentValue.Muted;
        }

        /// <summary>
        /// True only when at least one instrument is connected and every connected instrument
        /// matches every field the definition sets; NaN numbers and empty strings are ignored.
        /// Middle is ignored where it is unsupported, and a feature whose current value name comes
        /// back null is skipped rather than failing the match.
        /// </summary>
        public static bool CheckIfInstrumentIsSelected(SmartAdjustmentDefinition definition, IHearingSystem system, int index)
        {
            var validAdjustment = false;
            foreach (var instrument in system.GetConnectedHearingInstruments())
            {
                if (!float.IsNaN(definition.MicrophoneVolume))
                {
                    if (!CompareUIAndDefinition(instrument, definition.MicrophoneVolume, instrument.MicrophoneVolume))
                    {
                        return false;
                    }
                }

                if (!float.IsNaN(definition.StreamerVolume))
                {
                    if (!CompareUIAndDefinition(instrument.DefaultDeviceVolume.CurrentVolume, definition.StreamerVolume, instrument.DeviceVolume))
                    {
                        return false;
                    }
                }

                var gain = instrument.GainInfo;
                if (!float.IsNaN(definition.Treble))
                {
                    if ((int)(4f * definition.Treble) != gain.Treble)
                    {
                        return false;
                    }
                }

                if (!float.IsNaN(definition.Middle))
                {
                    if (gain.MiddleSupported && (int)(4f * definition.Middle) != gain.Middle)
                    {
                        return false;
                    }
                }

                if (!float.IsNaN(definition.Bass))
                {
                    if ((int)(4f * definition.Bass) != gain.Bass)
                    {
                        return false;
                    }
                }

                // Features are read from the program at index, not from the selected program,
                // while volumes and gain come from the instrument itself.
                var program = instrument.GetProgramForIndex((ProgramIndex)index);
                if (!string.IsNullOrEmpty(definition.NoiseReduction))
                {
                    var noiseReduction = program.GetCurrentFeatureValueNameForFeatureWithName("Pnr.Mode");
                    if (noiseReduction != null)
                    {
                        if (noiseReduction != definition.NoiseReduction)
                        {
                            return false;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(definition.WindNoiseReduction))
                {
                    var windNoiseReduction = program.GetCurrentFeatureValueNameForFeatureWithName("WindNoiseReduction");
                    if (windNoiseReduction != null)
                    {
                        if (windNoiseReduction != definition.WindNoiseReduction)
                        {
                            return false;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(definition.SpeechFocus))
                {
                    var speechFocus = program.GetCurrentFeatureValueNameForFeatureWithName("Speech.Focus");
                    if (speechFocus != null)
                    {
                        if (speechFocus != definition.SpeechFocus)
                        {
                            return false;
                        }
                    }
                }

                validAdjustment = true;
            }
            return validAdjustment;
        }

        public void SelectDefinitionWithIndex(int index)
        {
            // Out-of-range indexes, including the -1 that SelectedDefinitionIndex can return,
            // clear the selection.
            if (index >= 0 && index < Adjustments.Count)
            {
                SelectedDefinition = Adjustments[index];
            }
            else
            {
                SelectedDefinition = null;
            }
        }

        public bool ValidateSelection(IHearingSystem system, int index)
        {
            SmartAdjustmentDefinition validAdjustment = null;

            // Every definition is checked; if several match, an error is logged and the last match
            // wins. Returns true only when the selection changed, including a change to null when
            // none match.
            foreach (var adjustment in Adjustments)
            {
                if (CheckIfInstrumentIsSelected(adjustment, system, index))
                {
                    if (validAdjustment != null)
                    {
                        Logger.Error("Multiple smart adjustments are matched");
                    }
                    validAdjustment = adjustment;
                }
            }
            if (validAdjustment != SelectedDefinition)
            {
                SelectedDefinition = validAdjustment;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Holds the values captured before an adjustment. WNR, PNR and SF are feature value indexes
    /// for WindNoiseReduction, Pnr.Mode and Speech.Focus, written back by index on undo.
    /// </summary>
    public class SmartAdjustmentUndo
    {
        public Volume MicrophoneVolume { get; set; }
        public Volume DeviceVolume { get; set; }
        public GainInfo Gain { get; set; }
        public int WNR { get; set; }
        public int PNR { get; set; }
        public int SF { get; set; }
    }
}
