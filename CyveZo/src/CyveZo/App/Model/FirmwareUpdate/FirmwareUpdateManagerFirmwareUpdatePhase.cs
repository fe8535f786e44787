/*
 * Firmware update phases. Their numeric order matters because GetFirmwareUpdateHIModeAsync
 * compares phases with <=.
 */
namespace CyveZo.App.Model.FirmwareUpdate
{
	public enum FirmwareUpdateManagerFirmwareUpdatePhase
	{
		Unkown = 0,
		TransferringData,
		DistributingData,
		WritingData,
		RebootingAttached,
		Completed,
	}
}
