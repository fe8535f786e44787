/*
 * Firmware update modes of an instrument. NormalMode is an alias with the same value as Normal.
 */
namespace CyveZo.App.Model.FirmwareUpdate
{
	public enum FirmwareUpdateManagerHIMode
	{
		Unknown = 0,
		Normal,
		Download,
		Deploy,
		Bootloader,
		DfuMode,
		Outdated,
		NotFound,
		NormalMode = Normal,
	}
}
