/*
 * Exposes read-only static checks of the current device: platform family, OS version thresholds,
 * physical versus virtual hardware, and a model match. Each check reads MAUI's DeviceInfo afresh
 * on every access. Every version check first requires the matching platform, so an iOS check is
 * false on Android and an Android check is false on iOS. Version comparisons use System.Version
 * ordering, where a component missing from a parsed literal ranks below any component that is
 * present.
 */
using System;
using Microsoft.Maui.Devices;

namespace H.Mobile
{
    public static class Platform
    {
        public static bool IsIOS => DeviceInfo.Platform == DevicePlatform.iOS;

        public static bool IsAndroid => DeviceInfo.Platform == DevicePlatform.Android;

        public static Version VersionNumber => DeviceInfo.Version;

        /// <summary>
        /// Version.Parse runs on each access; a device reporting 13.0 or 13.0.1 passes, while 12.4
        /// does not.
        /// </summary>
        public static bool IsIOS_13_OrAbove => IsIOS && VersionNumber >= Version.Parse("13.0");
        public static bool IsIOS_13_4_OrAbove => IsIOS && VersionNumber >= Version.Parse("13.4");
        public static bool IsIOS_14_OrAbove => IsIOS && VersionNumber >= Version.Parse("14.0");

        public static bool IsAndroid_Below_3_1 => IsAndroid && VersionNumber < Version.Parse("3.1");
        public static bool IsAndroid_Below_4_1 => IsAndroid && VersionNumber < Version.Parse("4.1");
        public static bool IsAndroid_Below_10 => IsAndroid && VersionNumber < Version.Parse("10.0");
        public static bool IsAndroid_Below_12 => IsAndroid && VersionNumber < Version.Parse("12.0");
        /// <summary>
        /// Inclusive upper bound: 7.0 passes, but 7.0.1 fails because its build component 1 exceeds
        /// the literal's undefined build.
        /// </summary>
        public static bool IsAndroid_7_0_OrBelow => IsAndroid && VersionNumber <= Version.Parse("7.0");
        /// <summary>
        /// Written as strictly below 7.2, so every 7.1.x release, such as 7.1.2, is included.
        /// </summary>
        public static bool IsAndroid_7_1_OrBelow => IsAndroid && VersionNumber < Version.Parse("7.2");
        public static bool IsAndroid_9_0_OrBelow => IsAndroid && VersionNumber <= Version.Parse("9.0");
        public static bool IsAndroid_11_0_OrBelow => IsAndroid && VersionNumber <= Version.Parse("11.0");
        public static bool IsAndroid_8_X => IsAndroid && VersionNumber >= Version.Parse("8.0") && VersionNumber < Version.Parse("9.0");
        public static bool IsAndroid_3_OrAbove => IsAndroid && VersionNumber >= Version.Parse("3.0");
        public static bool IsAndroid_3_1_OrAbove => IsAndroid && VersionNumber >= Version.Parse("3.1");
        public static bool IsAndroid_5_OrAbove => IsAndroid && VersionNumber >= Version.Parse("5.0");
        public static bool IsAndroid_8_OrAbove => IsAndroid && VersionNumber >= Version.Parse("8.0");
        public static bool IsAndroid_7_1_OrAbove => IsAndroid && VersionNumber >= Version.Parse("7.1");
        /// <summary>
        /// Exact equality: 10.0 matches, while 10.0.0 or 10.1 do not.
        /// </summary>
        public static bool IsAndroid_10 => IsAndroid && VersionNumber == Version.Parse("10.0");
        public static bool IsAndroid_10_OrAbove => IsAndroid && VersionNumber >= Version.Parse("10.0");
        public static bool IsAndroid_11_OrAbove => IsAndroid && VersionNumber >= Version.Parse("11.0");
        public static bool IsAndroid_12_OrAbove => IsAndroid && VersionNumber >= Version.Parse("12.0");
        public static bool IsAndroid_13_OrAbove => IsAndroid && VersionNumber >= Version.Parse("13.0");
        public static bool IsAndroid_14_OrAbove => IsAndroid && VersionNumber >= Version.Parse("14.0");
        /// <summary>
        /// True on physical hardware; false for emulators and simulators, which are reported as
        /// virtual.
        /// </summary>
        public static bool IsRunningOnDevice => DeviceInfo.DeviceType == DeviceType.Physical;
        
        public static bool IsIPhoneX
        {
            get
            {
                string model = DeviceInfo.Model;
                return model is "iPhone10,3" or "iPhone10,6"; // iPhone X
            }
        }
    }
}
