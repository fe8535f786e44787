/*
 * Contract for reporting a received update package and a firmware install result. failReason
 * defaults to "NoFail".
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IRFUEvent : ITrackingEvent
{
	void RFUPackageReceived(string receivedWhen, string type);

	void FirmwareUpdateInstalled(string leaveFrom, string result, string failReason = "NoFail");
}
