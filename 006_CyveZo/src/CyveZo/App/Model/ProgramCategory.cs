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
		FM3MZ,
		FM3S,
		AccRC,
		AccTip,
		Exclusive,
		Coil = Telecoil,
	}
}
