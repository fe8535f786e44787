namespace CyveZo.App.Model
{
	/// <summary>
	/// Connection state of a hearing instrument, ordered: states below <see cref="Paired"/> are
	/// not paired, states from <see cref="Connected"/> on are connected.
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
		SteadyConnection,
		FittingConnected,
		Connected_HaveUserAccess,
		Streaming,
		Carried,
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
		StreamingWithoutError = Connected,
		Processing = Connected,
	}
}
