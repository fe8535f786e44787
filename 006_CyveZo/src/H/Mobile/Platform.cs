using System;
using Microsoft.Maui.Devices;

namespace H.Mobile
{
    /// <summary>
    /// The platform the app runs on, and its version, as the device information reports them.
    /// </summary>
    public static class Platform
    {
        public static bool IsAndroid => DeviceInfo.Platform == DevicePlatform.Android;

        public static bool IsIOS => DeviceInfo.Platform == DevicePlatform.iOS;

        /// <summary>
        /// False on an emulator or a virtual device, where the app runs its demo instruments.
        /// </summary>
        public static bool IsRunningOnDevice => DeviceInfo.DeviceType == DeviceType.Physical;

        public static bool IsAndroid_7_0_OrBelow => IsAndroid && Below(7, 1);
        public static bool IsAndroid_7_1_OrBelow => IsAndroid && Below(7, 2);
        public static bool IsAndroid_7_1_OrAbove => IsAndroid && AtLeast(7, 1);
        public static bool IsAndroid_8_OrAbove => IsAndroid && AtLeast(8);
        public static bool IsAndroid_8_X => IsAndroid && DeviceInfo.Version.Major == 8;
        public static bool IsAndroid_Below_10 => IsAndroid && Below(10);
        public static bool IsAndroid_10 => IsAndroid && DeviceInfo.Version.Major == 10;
        public static bool IsAndroid_10_OrAbove => IsAndroid && AtLeast(10);
        public static bool IsAndroid_11_0_OrBelow => IsAndroid && Below(11, 1);
        public static bool IsAndroid_11_OrAbove => IsAndroid && AtLeast(11);
        public static bool IsAndroid_12_OrAbove => IsAndroid && AtLeast(12);
        public static bool IsAndroid_13_OrAbove => IsAndroid && AtLeast(13);
        public static bool IsAndroid_14_OrAbove => IsAndroid && AtLeast(14);

        public static bool IsIOS_13_OrAbove => IsIOS && AtLeast(13);
        public static bool IsIOS_13_4_OrAbove => IsIOS && AtLeast(13, 4);
        public static bool IsIOS_14_OrAbove => IsIOS && AtLeast(14);

        private static bool AtLeast(int major, int minor = 0) => DeviceInfo.Version >= new Version(major, minor);

        private static bool Below(int major, int minor = 0) => DeviceInfo.Version < new Version(major, minor);
    }
}
