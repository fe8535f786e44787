namespace CyveZo.App.HI.BaseTypes
{
	/// <summary>
	/// One adjustable point of a gain curve: its frequency and the offsets for soft and loud
	/// sounds. A value type, so an edited copy is written back with GainInfo.SetGainHandle.
	/// </summary>
	public struct GainHandle
	{
		public int Frequency { get; set; }

		public sbyte SoftOffset { get; set; }

		public sbyte LoudOffset { get; set; }

		public static GainHandle Default() => new GainHandle();
	}
}
