/*
 * Outcomes of a scan; Started is zero and the rest count up from it.
 */
namespace CyveZo.App.Model.Auracast.Enums
{
	public enum ScanningStatusCodes
	{
		Started = 0,
		AppStoppedScan,
		AppStoppedScanTimers,
		StateMixedIn,
		LowBattery,
		NotSupported,
	}
}
