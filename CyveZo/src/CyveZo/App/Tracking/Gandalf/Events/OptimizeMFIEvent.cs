/*
 * Reports a change of the OptimizeMFI setting as one event whose single OptimizeMFI attribute
 * holds the bool as converted by the TrackOnOff extension.
 */
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class OptimizeMFIEvent : ActionEvent, IOptimizeMFIEvent
    {
        public OptimizeMFIEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void OptimizeMFIChanged(bool result)
        {
            EventTracker.Event(GandalfEventType.OptimizeMFI, "OptimizeMFI", result.TrackOnOff());
        }
    }
}
