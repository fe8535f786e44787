/*
 * Accessory kinds, held by StreamSource.ProximityAccessoryCategory.
 */
namespace CyveZo.App.Model
{
	public enum ProgramAccessoryType
	{
		/// <summary>
		/// Zero, so a StreamSource starts Undefined until its accessory category is set.
		/// </summary>
		Undefined = 0,
		Streamer1,
		Streamer2,
		StreamerPro,
		ExtStreamer1Gn,
		ExtStreamer3,
		Mic1,
		Mic2,
		Mic3,
		ExtMic,
		ExtMicFmSport,
		ExtMicSlim3,
		ExtMicSlim3D,
		Dai,
		IhaTelecoil,
		GN440,
		GN940Gen1,
		GN940Gen2,
		GN990Gen2,
		GN990Gen3,
		GNMini,
		GNNoahLink,
		GenericAccessory,
	}
}
