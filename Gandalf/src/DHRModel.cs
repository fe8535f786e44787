/*
 * Record last saved for each instrument: UUID, last fitted timestamp and firmware revision.
 */
namespace Gandalf
{
	public class DHRModel
	{
		public string UUID { get; set; }
		public ulong LastFittedID { get; set; }
		public string Firmware { get; set; }
	}
}
