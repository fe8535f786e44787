namespace CyveZo.App.Model
{
	/// <summary>
	/// The kind of device a streaming program plays from.
	/// </summary>
	public enum AudioDeviceType
	{
		None = 0,
		Phone,
		Streamer,
		Microphone,
	}
}
