/*
 * Contract for reporting how the terms and conditions screen was entered and why it was closed.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface ITermsAndConditionEvent : ITrackingEvent
{
	void Close(string reason);

	void EnterFrom(string enterFrom);
}
