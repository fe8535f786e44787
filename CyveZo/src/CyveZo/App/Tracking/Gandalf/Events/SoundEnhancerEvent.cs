/*
 * Tracks the sound enhancer screen. Accessed sends SoundEnhancerAccessed. The other public methods
 * all funnel into SoundEnhancerEdited, which builds one SoundEnhancerEdited event. Each caller
 * fills only the attribute it changed, and the rest stay at their N/A defaults. GainChange
 * compares old and new band values to decide which single band to report and in which direction.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class SoundEnhancerEvent : ActionEvent, ISoundEnhancerEvent
    {
        public SoundEnhancerEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void Accessed(uint environment, uint programID, bool isInFavorite)
        {
            // programID is stored under ProgramIndex here, as in SoundEnhancerEdited.
            var attributes = new Dictionary<string, string>
            {
                { "ProgramIndex", programID.ToString() },
                { "EnvironmentID", environment.ToString() },
                { "ProgramType", isInFavorite ? ProgramType.Favorite.Name() : ProgramType.Standard.Name() }
            };

            EventTracker.Event(GandalfEventType.SoundEnhancerAccessed, attributes);
        }

        /// <summary>
        /// Bands are checked in the order bass, middle, treble, and only the first that changed is
        /// reported, because each branch returns. If all three are equal nothing is sent.
        /// </summary>
        public void GainChange(int oldBass, int newBass, int oldMiddle, int newMiddle, int oldTrebble, int newTrebble, uint programID, uint environment, bool isInFavorite, string sourceDimension = "SmartPhone")
        {
            if (oldBass != newBass)
            {
                // Equal values never reach this line. A rise gives Increase and a fall gives
                // Decrease. For example, oldBass 2 and newBass 5 records Bass as Increase.
                var increaseOrDecrease = newBass > oldBass ? IncreaseDecrease.Increase : IncreaseDecrease.Decrease;
                SoundEnhancerEdited(programID, environment, "Bass", isInFavorite, increaseOrDecrease.Name(), sourceDimension: sourceDimension);
                return;
            }

            if (oldMiddle != newMiddle)
            {
                var increaseOrDecrease = newMiddle > oldMiddle ? IncreaseDecrease.Increase : IncreaseDecrease.Decrease;
                // The positional N/A fills bassAction so the direction lands in middleAction. For
                // example, oldMiddle 4 and newMiddle 1 records Middle as Decrease with Bass and
                // Trebble as N/A.
                SoundEnhancerEdited(programID, environment, "Middle", isInFavorite, "N/A", increaseOrDecrease.Name(), sourceDimension: sourceDimension);
                return;
            }

            if (oldTrebble != newTrebble)
            {
                var increaseOrDecrease = newTrebble > oldTrebble ? IncreaseDecrease.Increase : IncreaseDecrease.Decrease;
                // Two positional N/A values fill bassAction and middleAction, placing the
                // direction in trebbleAction. The label passed is Treble, while the attribute key
                // is spelled Trebble.
                SoundEnhancerEdited(programID, environment, "Treble", isInFavorite, "N/A", "N/A", increaseOrDecrease.Name(), sourceDimension: sourceDimension);
            }
        }

        public void NoiseChanged(string noiseSetting, uint environment, uint programID, bool isInFavorite, string sourceDimension = "SmartPhone")
        {
            // Named arguments place noiseSetting in noiseReduction, leaving every gain and other
            // setting at N/A.
            SoundEnhancerEdited(programID, environment, "NoiseReduction", isInFavorite, noiseReduction: noiseSetting, sourceDimension: sourceDimension);
        }

        public void SpeechFocusChanged(string speechSetting, uint environment, uint programID, bool isInFavorite, string sourceDimension = "SmartPhone")
        {
            SoundEnhancerEdited(programID, environment, "SpeechFocus", isInFavorite, speechFocus: speechSetting, sourceDimension: sourceDimension);
        }

        public void WindReductionChanged(string windSetting, uint environment, uint programID, bool isInFavorite, string sourceDimension = "SmartPhone")
        {
            SoundEnhancerEdited(programID, environment, "WindNoiseReduction", isInFavorite, windReduction: windSetting, sourceDimension: sourceDimension);
        }
        public void Reset(uint environment, uint programID, bool isInFavorite)
        {
            // No setting argument is given, so every band and setting is recorded as N/A.
            SoundEnhancerEdited(programID, environment, "Reset", isInFavorite, sourceDimension: "SmartPhone");
        }

        /// <summary>
        /// Every edit event carries the same nine keys. Only the one the caller supplied differs
        /// from N/A, and ProgramType follows isInFavorite.
        /// </summary>
        public void SoundEnhancerEdited(uint programID, uint environment, string attrib, bool isInFavorite, string bassAction = "N/A", string middleAction = "N/A", string trebbleAction = "N/A", string noiseReduction = "N/A", string speechFocus = "N/A", string windReduction = "N/A", string sourceDimension = "SmartPhone")
        {
            var programType = isInFavorite ? ProgramType.Favorite : ProgramType.Standard;
            var attributes = new Dictionary<string, string>
            {
                { "ProgramIndex", programID.ToString() },
                { "EnvironmentID", environment.ToString() },
                { "Bass", bassAction },
                { "Middle", middleAction },
                { "Trebble", trebbleAction },
                { "NoiseReduction", noiseReduction },
                { "SpeechFocus", speechFocus },
                { "WindNoiseReduction", windReduction },
                { "ProgramType", programType.Name() }
            };

            EventTracker.Event(GandalfEventType.SoundEnhancerEdited, attributes);
        }
    }
}
