namespace CyveZo.App.Model
{
	/// <summary>
	/// The adaptive data logging an instrument has gathered (its use of programs and volume), as
	/// read from it, with the time it was read (Unix seconds).
	/// </summary>
	public class ADLInfo
	{
		public byte[] ADLData { get; set; }

		public long Timestamp { get; set; }
	}
}
