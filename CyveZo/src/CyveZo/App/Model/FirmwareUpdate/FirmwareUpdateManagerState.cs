/*
 * Overall update states, raised through FirmwareUpdateManagerStateChanged. Idle is 0.
 */
namespace CyveZo.App.Model.FirmwareUpdate
{
	public enum FirmwareUpdateManagerState
	{
		Idle = 0,
		RfuOngoing,
		RfuCompleted,
		RfuFailed,
	}
}
