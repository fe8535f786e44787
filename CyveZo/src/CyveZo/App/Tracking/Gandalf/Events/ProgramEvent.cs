/*
 * Records a program switch as a ProgramSelected event with the program index, the environment, the
 * Favorite or Standard type and the way the change was started.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class ProgramEvent : ActionEvent, IProgramEvent
    {
        public ProgramEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void ChangedProgram(int index, uint environment, string originated, bool isInFavorite, string sourceDimension = "SmartPhone")
        {
            var programType = isInFavorite ? ProgramType.Favorite : ProgramType.Standard;

            // originated is stored under Method, so the caller's wording for how the switch
            // happened is kept verbatim.
            var attributes = new Dictionary<string, string>
            {
                { "ProgramIndex", index.ToString() },
                { "EnvironmentID", environment.ToString() },
                { "ProgramType", programType.Name() },
                { "Method", originated }
            };

            EventTracker.Event(GandalfEventType.ProgramSelected, attributes);
        }
    }
}
