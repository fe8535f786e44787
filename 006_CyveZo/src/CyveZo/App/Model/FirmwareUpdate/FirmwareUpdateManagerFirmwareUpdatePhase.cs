namespace CyveZo.App.Model.FirmwareUpdate
{
	public enum FirmwareUpdateManagerFirmwareUpdatePhase
	{
		Unkown = 0,
		TransferringData,
		WritingData,
		DistributingData,
		RebootingAttached,
		Completed,
	}
}
