using System;

namespace CyveZo.App.Model.Auracast.DataModels
{
	/// <summary>
	/// An Auracast broadcast found by a scan: its name, address and broadcast code, and what each
	/// hearing instrument needs to join it.
	/// </summary>
	public class AuracastStream
	{
		public string Name { get; set; }

		public byte[] BluetoothAddress { get; set; } = Array.Empty<byte>();

		public bool IsEncrypted { get; set; }

		/// <summary>The password of an encrypted broadcast; empty until the user gives it.</summary>
		public byte[] BroadcastCode { get; set; } = Array.Empty<byte>();

		/// <summary>False for a broadcast the hearing instruments cannot join.</summary>
		public bool IsSupported { get; set; } = true;

		/// <summary>What the broadcast announces it is playing.</summary>
		public string ProgramInfo { get; set; }

		public AuracastStreamSide Left { get; set; }

		public AuracastStreamSide Right { get; set; }
	}

	/// <summary>
	/// The join request for one hearing instrument.
	/// </summary>
	public class AuracastStreamSide
	{
		public byte[] BleData { get; set; }
	}
}
