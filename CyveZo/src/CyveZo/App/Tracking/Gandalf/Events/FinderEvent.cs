/*
 * Reports the user's find-my-hearing-aids decision as a FindMyHearingAids event. The event type's
 * name is the key, and the decision string passed in is the value, unchanged.
 */
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class FinderEvent : ActionEvent, IFinderEvent
    {
        public FinderEvent(IEventTracker eventTracker) : base(eventTracker) { }

        public void FindMyHearingAidsDecision(string decision)
        {
            EventTracker.Event(GandalfEventType.FindMyHearingAids, GandalfEventType.FindMyHearingAids.Name(), decision);
        }
    }
}
