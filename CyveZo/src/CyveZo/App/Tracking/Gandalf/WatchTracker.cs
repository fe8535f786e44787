/*
 * Adapts watch controls to the shared event interfaces. Each method fetches an event object
 * through the ITrackerExtensions accessors on this tracker, forwards its arguments and tags every
 * report with "Watch" as its source. Mute and volume reports always name the side "Both". Each of
 * the three tone-band methods fills one slot of GainChange's three old/new pairs.
 */
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf
{
    public class WatchTracker : Tracker, IWatchTracker
    {
        public WatchTracker(INativeTracker nativeTracker) : base(nativeTracker)
        {
        }

        /// <summary>
        /// Bass fills the first of GainChange's three old/new pairs with the left values and zeroes
        /// the rest, e.g. Bass(2, 5, ...) sends 2, 5, 0, 0, 0, 0.
        /// </summary>
        public void Bass(int oldLeft, int newLeft, int oldRight, int newRight, uint environment, uint programIndex, bool isInFavorite)
        {
            this.SoundEnhancerEvent().GainChange(oldLeft, newLeft, 0, 0, 0, 0,environment,programIndex,isInFavorite, "Watch");
        }

        /// <summary>
        /// Middle fills the second pair, e.g. old 1 and new 4 send 0, 0, 1, 4, 0, 0.
        /// </summary>
        public void Middle(int oldLeft, int newLeft, int oldRight, int newRight, uint environment, uint programIndex, bool isInFavorite)
        {
            this.SoundEnhancerEvent().GainChange(0, 0, oldLeft, newLeft, 0, 0, environment, programIndex, isInFavorite, "Watch");
        }

        /// <summary>
        /// Treble fills the third pair, so the first four gain arguments are zero.
        /// </summary>
        public void Treble(int oldLeft, int newLeft, int oldRight, int newRight, uint environment, uint programIndex, bool isInFavorite)
        {
            this.SoundEnhancerEvent().GainChange(0, 0, 0, 0, oldLeft, newLeft, environment, programIndex, isInFavorite, "Watch");
        }

        public void Noise(string featureName, uint environment, uint programID, bool isInFavorite)
        {
            this.SoundEnhancerEvent().NoiseChanged(featureName, environment, programID, isInFavorite, "Watch");
        }

        public void Speech(string featureName, uint environment, uint programID, bool isInFavorite)
        {
            this.SoundEnhancerEvent().SpeechFocusChanged(featureName, environment, programID, isInFavorite, "Watch");
        }

        public void Wind(string featureName, uint environment, uint programID, bool isInFavorite)
        {
            this.SoundEnhancerEvent().WindReductionChanged(featureName, environment, programID, isInFavorite, "Watch");
        }

        /// <summary>
        /// Microphone mute uses the fixed device type "Volume", while StreamerMute passes the
        /// caller's deviceType in the same slot.
        /// </summary>
        public void MicrophoneMute(bool muted, uint environment, int programID, bool isInFavorite)
        {
            this.MuteEvent().VolumeMuted("Both", muted, environment, programID, isInFavorite, "Volume", "Watch");
        }

        public void StreamerMute(bool muted, uint environment, int programID, string deviceType, bool isInFavorite)
        {
            this.MuteEvent().VolumeMuted("Both", muted, environment, programID, isInFavorite,deviceType, "Watch");
        }

        public void MicrophoneVolume(int old_value, int new_value, uint environment, int programID, string type, bool isInFavorite)
        {
            this.VolumeEvent().VolumeChanged("Both", old_value, new_value, environment, programID, type, isInFavorite, "Watch");
        }

        public void StreamerVolume(int old_value, int new_value, uint environment, int programID, string deviceType, bool isInFavorite)
        {
            this.VolumeEvent().VolumeChanged("Both", old_value, new_value, environment, programID, deviceType, isInFavorite, "Watch");
        }

        /// <summary>
        /// "Watch" is passed twice, as the third argument and as the last, so both of those
        /// parameters receive the same label.
        /// </summary>
        public void ProgramChanged(int index, uint environment, bool isInFavorite)
        {
            this.ProgramEvent().ChangedProgram(index, environment, "Watch", isInFavorite, "Watch");
        }

        /// <summary>
        /// Unlike the other methods, environment arrives here as int and comes before the index.
        /// </summary>
        public void QuickButton(int environment, int index, string buttonId, bool status)
        {
            // The flag becomes a label: true gives "Activated" and false gives "Deactivated".
            var statusText = status ? "Activated" : "Deactivated";
            this.QuickButtonEvent().Selected(environment, index, buttonId, statusText, "Watch");
        }
    }
}
