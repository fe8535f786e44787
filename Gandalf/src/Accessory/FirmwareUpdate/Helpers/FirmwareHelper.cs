/*
 * Decides whether an accessory needs a firmware update by comparing the version in the app's
 * bundled package for its type with the version the accessory advertises. Packages are loaded on
 * every call from embedded JSON resources, one per supported type. A load failure, an unknown
 * type, a missing version, a package that is not newer, or an invalid package all give null, so
 * null means there is no update to offer.
 */
using Gandalf.Brands;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Common.Logging;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;
using CyveZo.XPlatform.Transform.Parsers;
using System;


namespace Gandalf.Accessory.FirmwareUpdate.Helpers;

public static class FirmwareHelper
{
    private static readonly ILogger Logger = LogProvider.LogManager.GetLogger(typeof(FirmwareHelper));

    public static FirmwareUpdatePackageData? GetFirmwarePackage(AccessoryType accessoryType)
    {
        try
        {
            // Only multi-mics and TV streamers have a bundled package. Other types throw, and the
            // catch below turns that into a logged null, as it does for load errors.
            return accessoryType switch
            {
                AccessoryType.Multimic => Config.LoadJson<FirmwareUpdatePackageData>(
                    "Resources.Accessory.farlander5-apollo11-update-pkg_rfu.json"),
                AccessoryType.Tvstreamer => Config.LoadJson<FirmwareUpdatePackageData>(
                    "Resources.Accessory.farlander5-apollo9-update-pkg_rfu.json"),
                _ => throw new NotSupportedException(
                    "Get accessory firmware package for type accessoryType is not supported")
            };
        }
        catch (Exception)
        {
            Logger.Warn("Unable to get firmware package for accessory type {0}", accessoryType);
            return null;
        }
    }

    public static FirmwareUpdatePackageData? GetFirmwareUpdate(IAccessoryDevice accessory)
    {
        var appFwPackageVersion = GetFirmwarePackage(accessory.AccessoryType);
        if (appFwPackageVersion == null)
        {
            return null;
        }

        // Firmware version from app
        var appFwVersion = GetFirmwareVersion(appFwPackageVersion);

        var accFwVersion = accessory.AdvertisementPackage?.AccessoryFirmwareVersion;

        // Updates only when both versions are known and the package is strictly newer. Package
        // 1.4.0 against device 1.3.9 updates; equal versions or a missing advertisement package do
        // not.
        var shouldUpdateFw = appFwVersion is not null && accFwVersion is not null && appFwVersion > accFwVersion;
        Logger.Trace("App package FW: {0}, Device FW: {1}, Has FW update: {2}", appFwVersion, accFwVersion, shouldUpdateFw);

        if (!shouldUpdateFw)
        {
            return null;
        }

        // Validity is checked only after the version comparison, so an invalid package is logged
        // only for devices that would otherwise be updated.
        if (!appFwPackageVersion.IsRFUPackageDataValid())
        {
            Logger.Error("Package data is not valid for accessory type {0}", accessory.AccessoryType);
            return null;
        }

        return appFwPackageVersion;
    }
    
    public static Version GetFirmwareVersion(FirmwareUpdatePackageData packageData)
    {
        // A null package passes a null string to the parser; the result is null whenever parsing
        // fails.
        return DeviceFirmwareVersionParser.TryParseFirmwareVersionString(
            packageData?.FirmwareData.FirmwareVersion,
            out var firmwareVersion)
            ? firmwareVersion
            : null;
    }
}
