/*
 * Contract for reporting the onboarding status, and the guiding tips status with its source.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IGuidingTipsEvent : ITrackingEvent
{
	void ReceiveOnBoarding(bool status);

	void GuidingTips(string source, string status);
}
