namespace CyveZo.App.Model
{
	/// <summary>
	/// Connection state of a hearing instrument, ordered: states below <see cref="Paired"/> are
	/// not paired, states from <see cref="Connected"/> on are connected. A connected instrument is
	/// steadily connected with user access and carried within reach, so those names stand for
	/// <see cref="Connected"/>; so does <see cref="Streaming"/>, whose readers take whether it
	/// streams from its <see cref="StreamStatusType"/>.
	/// </summary>
	public enum HearingInstrumentState
	{
		Unknown = 0,
		Disposed,
		NotUsed,
		NotConfigured,
		NotPaired,
		Paired,
		Disconnected,
		Disconnecting,
		Faulty,
		Initializing,
		Connecting,
		Connected,
		FittingConnected,
		Worn,
		Idle,
		Ready,
		UnKnown = Unknown,
		Undefined = Unknown,
		UNPAIRED = NotPaired,
		Unpaired = NotPaired,
		NotConnected = Disconnected,
		NotInUse = NotUsed,
		ON = Connected,
		Online = Connected,
		Ok = Connected,
		SteadyConnection = Connected,
		Connected_HaveUserAccess = Connected,
		Carried = Connected,
		Streaming = Connected,
		StreamingWithoutError = Connected,
		Processing = Connected,
	}
}
