// Stand-in for Android: Android.Content.PM (package manager, permissions, manifest enums).
using System;
using Android.Runtime;

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, SensorLandscape = 6, SensorPortrait = 7, FullSensor = 10, Locked = 14 }
    [Flags]
    public enum ConfigChanges { Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64, Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, Density = 4096, LayoutDirection = 8192, FontScale = 1073741824 }
    public enum Permission { Denied = -1, Granted = 0 }
    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 128, Permissions = 4096 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; } = "1.0";
        public int VersionCode { get; set; } = 1;
        public long LongVersionCode { get; set; } = 1;
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string DataDir { get; set; }
        public Android.OS.Bundle MetaData { get; set; } = new Android.OS.Bundle();
        public Android.OS.BuildVersionCodes TargetSdkVersion { get; set; } = Android.OS.BuildVersionCodes.VanillaIceCream;
        public string Label { get; set; } = Android.Content.Res.ResourceTable.ManifestLabel ?? "";
        public string LoadLabel(PackageManager pm) => Label;
        public Java.Lang.ICharSequence LoadLabelFormatted(PackageManager pm) => new Java.Lang.String(Label);
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        public const string FeatureBluetoothLe = "android.hardware.bluetooth_le";
        public const string FeatureBluetooth = "android.hardware.bluetooth";
        public const string FeatureTelephony = "android.hardware.telephony";
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureAudioOutput = "android.hardware.audio.output";

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException() { }
            public NameNotFoundException(string name) : base(name) { }
        }

        /// <summary>The app itself is the only package installed on this virtual phone: any other name throws, as Android does for a package it does not have.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo { PackageName = packageName, ApplicationInfo = GetApplicationInfo(packageName, flags) };
        public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) =>
            packageName == Android.App.Application.Context?.PackageName
                ? new ApplicationInfo { PackageName = packageName, DataDir = Context.DataDirectory }
                : throw new NameNotFoundException(packageName);
        /// <summary>
        /// Every feature is reported present, where Android answers for the device's actual
        /// hardware.
        /// </summary>
        public bool HasSystemFeature(string name) => true;
        /// <summary>
        /// The package name is ignored, so the answer depends on the permission alone.
        /// </summary>
        public Permission CheckPermission(string permName, string packageName) => Android.App.ActivityThread.Check(permName);
        /// <summary>
        /// Always null, even for the app's own package, which Android resolves when it has a
        /// launcher activity.
        /// </summary>
        public Intent GetLaunchIntentForPackage(string packageName) => null;
    }
}
