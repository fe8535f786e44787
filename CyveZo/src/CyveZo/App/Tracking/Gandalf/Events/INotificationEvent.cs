/*
 * Contract for reporting an opened notification with its type, source and decision.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface INotificationEvent : ITrackingEvent
{
	void NotificationOpened(string type, string source, string decision);
}
