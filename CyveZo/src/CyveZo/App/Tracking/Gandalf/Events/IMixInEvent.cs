/*
 * Contract for reporting the mix-in state and the call state for a program in an environment.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IMixInEvent : ITrackingEvent
{
	void StatusChanged(uint environment, uint programID, bool inCall, bool mixInActive);
}
