namespace CyveZo.App.HI.BaseTypes
{
	/// <summary>
	/// One adjustable point of a gain curve: a frequency and its gain.
	/// </summary>
	public class GainHandle
	{
		public int Frequency { get; set; }
		public int Gain { get; set; }

		public static GainHandle Default() => new GainHandle();

		public GainHandle Clone() => (GainHandle)MemberwiseClone();
	}
}
