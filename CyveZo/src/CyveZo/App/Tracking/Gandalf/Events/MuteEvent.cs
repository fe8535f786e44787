/*
 * Records a mute or unmute of one side as a VolumeMuted event. The event is tagged with program
 * index, environment, streamer type and whether the program is a favorite.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class MuteEvent : ActionEvent, IMuteEvent
    {
        public MuteEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void VolumeMuted(string side, bool muted, uint environment, int programID, bool isInFavorite, string deviceType, string sourceDimension = "SmartPhone")
        {
            // isInFavorite chooses between Favorite and Standard, and the chosen type's Name() is
            // the value recorded under ProgramType.
            var programType = isInFavorite ? ProgramType.Favorite : ProgramType.Standard;

            // The muted flag is stored as the text Mute or UnMute. programID goes under
            // ProgramIndex and deviceType under StreamerType.
            var attributes = new Dictionary<string, string>
            {
                { "Side", side },
                { "ProgramIndex", programID.ToString() },
                { "EnvironmentID", environment.ToString()},
                { "StreamerType", deviceType },
                { "ProgramType", programType.Name() },
                { "MutedState", muted ? "Mute" : "UnMute" }
            };

            EventTracker.Event(GandalfEventType.VolumeMuted, attributes);
        }
    }
}
