/*
 * Records a program edit as a ProgramEdited event. The event carries environment, program id,
 * favorite status and the edit action's name. It also carries rename, edit location and source
 * screen details, which the caller may omit.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class ProgramEditEvent : ActionEvent, IProgramEditEvent
    {
        public ProgramEditEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        /// <summary>
        /// Omitted optional values are stored as N/A, and as ProgramOverview for the source screen.
        /// All seven keys are therefore present whatever the caller passes.
        /// </summary>
        public void Edited(uint environment, uint programID, bool isInFavorite, ProgramEditAction actionType, string rename = "N/A", string editLocation = "N/A", string sourceScreen = "ProgramOverview")
        {
            // Favorite when isInFavorite is true, otherwise Standard. Only the type's Name()
            // reaches the attributes.
            var programType = isInFavorite ? ProgramType.Favorite : ProgramType.Standard;
            var attributes = new Dictionary<string, string>
            {
                { "EnvironmentID", environment.ToString() },
                { "ProgramID", programID.ToString() },
                { "ProgramType", programType.Name() },
                { "Rename", rename },
                { "EditLocation", editLocation },
                { "SourceScreen", sourceScreen },
                { "Action", actionType.Name() }
            };

            EventTracker.Event(GandalfEventType.ProgramEdited, attributes);
        }
    }
}
