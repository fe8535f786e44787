/*
 * Contract for reporting a finished fitting rating with its source, satisfaction level and answer.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IFittingRatingEvent : ITrackingEvent
{
	void FittingRatingSucceded(string source, string satisfactionLevel, string answer);
}
