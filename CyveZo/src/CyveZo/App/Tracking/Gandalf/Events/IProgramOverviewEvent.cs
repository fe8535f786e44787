/*
 * Contract for reporting that the program overview was opened; the call carries no data.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IProgramOverviewEvent : ITrackingEvent
{
	void Accessed();
}
