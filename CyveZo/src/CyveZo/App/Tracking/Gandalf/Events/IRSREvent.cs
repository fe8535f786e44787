/*
 * Contract for reporting fitting requests, received packages and fine-tuning installs. An omitted
 * summary or failReason defaults to "N/A", whereas the failReason in IRFUEvent defaults to
 * "NoFail".
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IRSREvent : ITrackingEvent
{
	void FittingRequestFinished(string result, string leaveFrom, string summary = "N/A");

	void RFTPackageReceived(string receivedWhen, string type);

	void RSRPackageReceived(string receivedWhen, string type);

	void FineTuningInstalled(string type, string leaveFrom, string result, string failReason = "N/A");
}
