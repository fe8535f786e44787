/*
 * An IHIPlatformDeviceManager with no members of its own, built by HIPlatformDeviceManagerFactory.
 */
namespace CyveZo.App.HI
{
	public class HIPlatformDeviceManager : IHIPlatformDeviceManager
	{
	}
}
