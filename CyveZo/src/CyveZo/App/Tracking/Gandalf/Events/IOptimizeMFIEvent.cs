/*
 * Contract for reporting the result of a change to the OptimizeMFI setting.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IOptimizeMFIEvent : ITrackingEvent
{
	void OptimizeMFIChanged(bool result);
}
