/*
 * Tracks volume interactions. VolumeChanged sends VolumeChanged with side, program, environment,
 * streamer, program type and whether the volume went up or down. Split sends SplitVolumeAccessed
 * when the per-side volume view is opened or closed.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class VolumeEvent : ActionEvent, IVolumeEvent
    {
        public VolumeEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void VolumeChanged(string side, int oldValue, int newValue, uint environment, int programID, string deviceType, bool isInFavorite, string source = "SmartPhone")
        {
            // Only the direction is recorded, not the amount. Equal values fall through to
            // Decrease, so old 5 and new 5 records Decrease.
            var increaseDecrease = newValue > oldValue ? IncreaseDecrease.Increase : IncreaseDecrease.Decrease;
            var programType = isInFavorite ? ProgramType.Favorite : ProgramType.Standard;
            // deviceType is stored under StreamerID, unlike MuteEvent, which uses StreamerType.
            var attributes = new Dictionary<string, string>
            {
                { "StreamerID", deviceType },
                { "Side", side },
                { "ProgramIndex", programID.ToString() },
                { "EnvironmentID", environment.ToString()},
                { "ProgramType", programType.Name() },
                { "Activity", increaseDecrease.Name() }
            };

            EventTracker.Event(GandalfEventType.VolumeChanged, attributes);
        }

        public void Split(bool status, uint environment, int programID, string deviceType, bool isInFavorite, string source = "SmartPhone")
        {
            // A true status records Access and a false status records Collapse.
            var type = status ? "Access" : "Collapse";
            var programType = isInFavorite ? ProgramType.Favorite : ProgramType.Standard;

            var attributes = new Dictionary<string, string>
            {
                { "Action", type },
                { "ProgramIndex", programID.ToString() },
                { "EnvironmentID", environment.ToString() },
                { "StreamerID", deviceType },
                { "ProgramType", programType.Name() }
            };

            EventTracker.Event(GandalfEventType.SplitVolumeAccessed, attributes);
        }
    }
}
