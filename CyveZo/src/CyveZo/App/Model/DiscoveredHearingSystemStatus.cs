/*
 * How many instruments of a hearing system were found. NoHearingSystemFound is 0.
 */
namespace CyveZo.App.Model
{
	public enum DiscoveredHearingSystemStatus
	{
		NoHearingSystemFound = 0,
		LeftDeviceFound,
		RightDeviceFound,
		BothDevicesFound,
	}
}
