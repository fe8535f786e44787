using System;

namespace CyveZo.App.Tracking.Events
{
    /// <summary>
    /// Base of the tracked event groups: each sends its events through the given event tracker.
    /// </summary>
    public abstract class ActionEvent : ITrackingEvent
    {
        protected ActionEvent(IEventTracker eventTracker)
        {
            EventTracker = eventTracker ?? throw new ArgumentNullException(nameof(eventTracker));
        }

        protected IEventTracker EventTracker { get; }
    }
}
