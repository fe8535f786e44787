/*
 * Contract for reporting a decision, given as text, about finding hearing aids.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IFinderEvent : ITrackingEvent
{
	void FindMyHearingAidsDecision(string decision);
}
