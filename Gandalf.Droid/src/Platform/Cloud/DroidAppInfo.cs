/*
 * Reads the app's version, label and the Android release once, at construction. Build
 * configuration, platform and manufacture date are exposed as fixed values.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Gandalf.Classes;

namespace Gandalf.Droid.Platform.Cloud;

public class DroidAppInfo : IAppInfo
{
    private readonly Context _context;
    private readonly PackageInfo _packageInfo;

    public DroidAppInfo(Context context)
    {
        _context = context;
        _packageInfo = _context.PackageManager.GetPackageInfo(_context.PackageName, PackageInfoFlags.Activities);

        // The version name and code are joined into one version, for example VersionName 2.3.1 and
        // VersionCode 45 give 2.3.1.45. Version.Parse throws if the result is not numeric or has
        // more than four parts.
        AppVersion = Version.Parse($"{_packageInfo.VersionName}.{_packageInfo.VersionCode}");
        AppName = context.ApplicationInfo.LoadLabel(context.PackageManager);
        var platformVersion = Build.VERSION.Release;
        if (!platformVersion.Contains('.'))
        {
            // we want to be safe that at least version.minor will be defined.
            platformVersion += ".0";
        }
        // A release such as 14 becomes 14.0 before parsing, while 12.1 is left unchanged.
        PlatformVersion = Version.Parse(platformVersion);
    }

    public Version AppVersion { get; private set; }
    public string AppName { get; private set; }
    public DateTime AppManufactureDate => BuildInfo.TimeStampUtc;
    public AppConfiguration AppConfiguration => AppConfiguration.Production;
    public PlatformType Platform => PlatformType.Droid;
    public Version PlatformVersion { get; private set; }

    public bool IsPlatformVersionSupported(int major, int minor)
    {
        // Compares major.minor only: a platform version of 12.1 passes for (12, 0) and (12, 1) but
        // not for (12, 2).
        return PlatformVersion.CompareTo(new Version(major, minor)) >= 0;
    }

    /// <summary>
    /// Checks the app's target SDK, not the device's release: a target of 30 gives true, and 31
    /// gives false.
    /// </summary>
    public bool IsAndroidTargetApi_30_OrBelow => (int)_context.ApplicationInfo.TargetSdkVersion < (int)BuildVersionCodes.S; // S = 31
}
