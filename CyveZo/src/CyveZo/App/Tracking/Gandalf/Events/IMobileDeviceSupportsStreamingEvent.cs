/*
 * Contract for reporting a device's make, model, hardware, build id and Android version for
 * streaming support.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IMobileDeviceSupportsStreamingEvent : ITrackingEvent
{
	void DeviceSupported(string deviceMake, string deviceModel, string hardware, string buildId, string androidVersion);
}
