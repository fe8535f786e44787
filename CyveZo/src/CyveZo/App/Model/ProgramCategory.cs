/*
 * Program kinds per slot, as StreamSource.Category holds them.
 */
namespace CyveZo.App.Model
{
	public enum ProgramCategory
	{
		Unknown = 0,
		Standard,
		Auto,
		Conversation,
		Phone,
		TV,
		Streamer,
		Mic,
		MultiMic,
		Telecoil,
		InductionLoop,
		FM3S,
		FM3MZ,
		AccRC,
		AccTip,
		Exclusive,
		/// <summary>
		/// Alias sharing Telecoil's value.
		/// </summary>
		Coil = Telecoil,
	}
}
