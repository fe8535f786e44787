/*
 * Tracks edits to a program's TSG settings. Each public setter calls the private TSGEdited with an
 * action label and the one value it changed. TSGEdited records all six detail keys, leaving unset
 * ones at N/A, and sends them as a single TSGEdited event.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class TSGEvent : ActionEvent, ITSGEvent
    {
        public TSGEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void SetNatucyveZo(uint programID, uint environment, string natucyveZo)
        {
            // The value goes into the natucyveZos parameter and is stored under the NatucyveZos
            // key, with the Nature Sounds action.
            TSGEdited(programID, environment, "Nature Sounds",natucyveZos:natucyveZo);
        }

        public void SetSoundVariation(uint programID, uint environment, string soundVariation)
        {
            TSGEdited(programID, environment, "Sound Variation", soundVariation:soundVariation);
        }

        public void SetLowCutoffFrequency(uint programID, uint environment, string cutOff, string type)
        {
            // Both cutoff setters use the action Range. They are told apart only by whether
            // RangeLow or RangeHigh holds the value, with the other left as N/A.
            TSGEdited(programID, environment, "Range", rangeLow:cutOff, contextType:type);
        }

        public void SetHighCutoffFrequency(uint programID, uint environment, string cutOff, string type)
        {
            // type is stored under the Type key. Setters that pass no type leave it as N/A.
            TSGEdited(programID, environment, "Range", rangeHigh:cutOff, contextType:type);
        }

        /// <summary>
        /// Keys are fixed regardless of which setter called, so consumers can expect ProgramIndex,
        /// EnvironmentID, RangeLow, RangeHigh, SoundVariation, NatucyveZos, Type and Action on
        /// every event.
        /// </summary>
        private void TSGEdited(uint programID, uint environment, string action, string rangeLow = "N/A",
            string rangeHigh = "N/A", string soundVariation = "N/A", string natucyveZos = "N/A", string contextType = "N/A")
        {
            var attributes = new Dictionary<string, string>
            {
                { "ProgramIndex", programID.ToString() },
                { "EnvironmentID", environment.ToString() },
                { "RangeLow", rangeLow },
                { "RangeHigh", rangeHigh },
                { "SoundVariation", soundVariation },
                { "NatucyveZos", natucyveZos },
                { "Type", contextType },
                { "Action", action }
            };

            EventTracker.Event(GandalfEventType.TSGEdited, attributes);
        }
    }
}
