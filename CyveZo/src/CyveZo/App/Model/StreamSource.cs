using System;
using CyveZo.App.Model.Auracast.DataModels;

namespace CyveZo.App.Model
{
	/// <summary>
	/// A streaming source (accessory or phone) bonded to a hearing instrument, in a program slot.
	/// </summary>
	public class StreamSource : IStreamSource
	{
		public string Name { get; set; }
		public int ProgramSlot { get; set; }
		public byte[] BluetoothAddress { get; set; } = Array.Empty<byte>();
		public byte[] BondedSerialNumber { get; set; } = Array.Empty<byte>();
		public bool IsAutoStreamEnabled { get; set; }
		public bool IsAvailable { get; set; }
		public ProgramCategory Category { get; set; }
		public ProgramAccessoryType ProximityAccessoryCategory { get; set; }
		public StreamStatusType StreamStatusType { get; set; }
		public bool? HasBattery { get; set; }

		/// <summary>True for a streamer the hearing instruments can join without a bond.</summary>
		public bool IsSasStreamer { get; set; }
		public int BatteryLevel { get; set; }

		/// <summary>The Auracast broadcast behind this source; null for a bonded accessory.</summary>
		public AuracastStream AuracastStream { get; set; }
	}
}
