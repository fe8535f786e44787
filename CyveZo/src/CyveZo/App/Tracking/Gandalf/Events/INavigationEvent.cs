/*
 * Contract for reporting navigation, given either as an index or as a ViewType.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface INavigationEvent : ITrackingEvent
{
	void NavigatedTo(int index);

	void NavigatedTo(ViewType type);
}
