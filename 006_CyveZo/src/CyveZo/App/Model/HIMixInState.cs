namespace CyveZo.App.Model
{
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
		MixedWithoutStreamingAccessory,
		MixedOut,
		Stopped,
		NoMixIn = None,
		NoStreamMixIn = None,
		Off = None,
		Inactive = None,
		MixInInactive = None,
		none = None,
	}
}
