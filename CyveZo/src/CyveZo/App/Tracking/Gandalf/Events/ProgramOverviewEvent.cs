/*
 * Marks the program overview as opened by sending a ProgramOverViewAccessed event. The event's
 * name is the event type's Name(), and its value is always the text Accessed.
 */
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class ProgramOverviewEvent : ActionEvent, IProgramOverviewEvent
    {
        public ProgramOverviewEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void Accessed()
        {
            EventTracker.Event(GandalfEventType.ProgramOverViewAccessed, GandalfEventType.ProgramOverViewAccessed.Name(), "Accessed");
        }
    }
}
