/*
 * Instrument features; values run from zero in listed order, so reordering renumbers them.
 */
namespace CyveZo.App.Model
{
	public enum SupportedFeatures
	{
		StreamingBinaural,
		StreamingBinauralWithRemoteMic,
		StreamerMode,
		MicrophonePairing,
		MicroPhonicsAccessory,
		MFi2,
		BLE_AUDIO,
		Auracast,
		BiCros,
		BicrosIOS,
		BicrosSupported,
		BicrosTxSupported,
		IsLeftMaster,
		VolumeLeft,
	}
}
