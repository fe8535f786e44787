/*
 * Contract for reporting the FitPic activation state and Check My Fit access; FitPicEvent
 * implements it.
 */
using CyveZo.App.Tracking.Events;

namespace Tracking.Gandalf.Events;

public interface FenreVioPicEvent : ITrackingEvent
{
	void FitPicActivationState(bool activated);

	void CheckMyFitAccessed();
}
