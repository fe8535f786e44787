using System;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Identity and version data read from a hearing instrument.
	/// </summary>
	public class HearingInstrumentInfo
	{
		public HearingInstrumentSide Side { get; set; }
		public byte[] HIID { get; set; } = Array.Empty<byte>();
		public string HIIDAsString => HIID == null ? string.Empty : Convert.ToBase64String(HIID);
		public string DeviceName { get; set; }
		public string SerialNumber { get; set; }
		public string FirmwareRevision { get; set; }
		public string HardwareRevision { get; set; }
		public int PrivateLabelId { get; set; }
		public int ProductId { get; set; }
		public string ProductName { get; set; }
	}
}
