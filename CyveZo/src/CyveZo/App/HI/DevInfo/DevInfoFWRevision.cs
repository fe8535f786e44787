namespace CyveZo.App.HI.DevInfo
{
	/// <summary>The firmware revision of the device information service.</summary>
	public class DevInfoFWRevision : PlatformHolder
	{
	}
}
