/*
 * Reasons a firmware update cannot start or continue. CanApplyFirmwareUpdate uses the first two.
 */
namespace CyveZo.App.Model.FirmwareUpdate
{
	public enum FirmwareUpdateManagerFirmwareUpdateIdleStatus
	{
		None = 0,
		SystemNotFullyConnected,
		HearingInstrumentBatteryLow,
		BatteryLevelCriticallyLow,
		BluetoothNotFound,
		BluetoothPeriphialIsDisabled,
		CannotWriteSignature,
		CertificateUpdateFailed,
	}
}
