namespace CyveZo.App.HI
{
	/// <summary>
	/// Keeps the platform devices of the hearing instruments. The app only registers it; nothing
	/// asks it yet.
	/// </summary>
	public interface IHIPlatformDeviceManager
	{
	}
}
