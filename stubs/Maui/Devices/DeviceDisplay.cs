// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.Devices.DeviceDisplay, keeping whether the screen is held on.
namespace Microsoft.Maui.Devices
{
    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }
}
