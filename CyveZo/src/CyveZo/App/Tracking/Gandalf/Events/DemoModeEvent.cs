/*
 * Sends a DemoMode event for each demo mode transition. The event type's own name is the key and
 * the transition's name is the value, so the key is the same on every call.
 */
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class DemoModeEvent : ActionEvent, IDemoModeEvent
    {
        public DemoModeEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void TransitionChanged(DemoModeTransition demoModeTransition)
        {
            EventTracker.Event(GandalfEventType.DemoMode, GandalfEventType.DemoMode.Name(), demoModeTransition.Name());
        }
    }
}
