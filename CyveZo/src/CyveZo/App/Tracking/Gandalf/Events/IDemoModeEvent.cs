/*
 * Contract for reporting entry into or exit from demo mode.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IDemoModeEvent : ITrackingEvent
{
	void TransitionChanged(DemoModeTransition demoModeTransition);
}
