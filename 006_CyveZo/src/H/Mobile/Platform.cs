using Microsoft.Maui.Devices;

namespace H.Mobile
{
    /// <summary>
    /// The platform the app runs on, as the device information reports it.
    /// </summary>
    public static class Platform
    {
        public static bool IsAndroid => DeviceInfo.Platform == DevicePlatform.Android;

        public static bool IsIOS => DeviceInfo.Platform == DevicePlatform.iOS;

        /// <summary>
        /// False on an emulator or a virtual device, where the app runs its demo instruments.
        /// </summary>
        public static bool IsRunningOnDevice => DeviceInfo.DeviceType == DeviceType.Physical;
    }
}
