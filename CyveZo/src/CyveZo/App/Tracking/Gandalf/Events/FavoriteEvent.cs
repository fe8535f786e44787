/*
 * Records that a favorite was added as one FavoriteEdited event carrying environment, program,
 * action, name, locations and the screen the change came from.
 */
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;

using System.Collections.Generic;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class FavoriteEvent : ActionEvent, IFavoriteEvent
    {
        public FavoriteEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void Added(uint environment, uint programID, string attrib, string name = "N/A", string autoActivate = "N/A", string locationAdded = "N/A", bool sourceScreen = false)
        {
            // Only two sources exist: true gives ProgramEditor, and false, the default, gives
            // SoundEnhancer.
            var source = sourceScreen ? "ProgramEditor" : "SoundEnhancer";

            // Keys are sent exactly as written, so renaming one changes what downstream reports
            // receive.
            var eventData = new Dictionary<string, string>
            {
                {"Environment", environment.ToString()},
                {"Program", programID.ToString()},
                {"Action", attrib},
                {"Name", name},
                {"LocationAdded", locationAdded},
                {"AutoActivationFavoriteLocaion", autoActivate},
                {"SourceScreen", source}
            };

            EventTracker.Event(GandalfEventType.FavoriteEdited,eventData);
        }
    }
}
