/*
 * Steps of a scan that are reported to ScanStatusChanged listeners.
 */
namespace CyveZo.App.Model.Managers.Scanning
{
	public enum ScanningEvent
	{
		ScanStarted,
		HiFound,
		HiMaxPairingInitiated,
		ScanStopped,
	}
}
