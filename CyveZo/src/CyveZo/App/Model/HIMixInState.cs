namespace CyveZo.App.Model
{
	/// <summary>
	/// What a hearing instrument mixes into its sound. <see cref="None"/> is nothing mixed in: no
	/// mix-in running (stopped) and no streaming accessory mixed with the microphones.
	/// </summary>
	public enum HIMixInState
	{
		None = 0,
		NotSupported,
		Supported,
		Detected,
		PhoneMic,
		BTBMic,
		CallMixIn,
		StreamMixIn,
		StreamCrosslinkMixIn,
		StreamerMixIn,
		MixedWith_BTB,
		MixedWith_StreamingAccessory,
		MixedWith_TVStreamer,
		MixedWith_iPhone,
		MixedOut,
		NoMixIn = None,
		NoStreamMixIn = None,
		Off = None,
		Inactive = None,
		MixInInactive = None,
		none = None,
		Stopped = None,
		MixedWithoutStreamingAccessory = None,
	}
}
