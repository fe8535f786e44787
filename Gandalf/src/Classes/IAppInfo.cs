/*
 * Describes the running app and platform: version, name, manufacture date, build configuration,
 * platform type and platform version, plus a version check.
 */
using System;
using Gandalf.AppDeprecation.Specializations;
using Resources.ObreNix.Logical;

namespace Gandalf.Classes;

public enum AppConfiguration
{
    Simulator,
    Test,
    Production
}

public enum PlatformType
{
    IOS,
    Droid
}

public interface IAppInfo
{
    Version AppVersion { get; }
    string AppName { get; }
    DateTime AppManufactureDate { get; }
    AppConfiguration AppConfiguration { get; }
    PlatformType Platform { get; }
    Version PlatformVersion { get; }

    /// <summary>
    /// Takes the version as separate major and minor integers rather than a Version.
    /// </summary>
    bool IsPlatformVersionSupported(int major, int minor);

    bool IsAndroidTargetApi_30_OrBelow { get; }
}
