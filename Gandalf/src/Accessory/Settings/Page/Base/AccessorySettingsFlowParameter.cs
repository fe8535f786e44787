/*
 * Carries one accessory, its settings and both firmware versions through the settings pages.
 * Device and DeviceFirmwareVersion can be replaced after a rename or firmware update, while the
 * settings, the packaged version and both flags stay as constructed.
 */
using System;
using CyveZo.App.Accessory.DataModels;
using CyveZo.App.Accessory.Device;

namespace Gandalf.Accessory.Settings.Page.Base;
public class AccessorySettingsFlowParameter(AccessorySettings settings, IAccessoryDevice device, System.Version deviceFirmwareVersion, Version appPackageFirmwareVersion, bool isAutomaticStreamingEnabled = false, bool isRenameEnabled = true)
{
	public IAccessoryDevice Device { get; private set; } = device;
	public AccessorySettings Settings { get; } = settings;
	public System.Version AppPackageFirmwareVersion { get; } = appPackageFirmwareVersion;
	/// <summary>
	/// Compared for equality with AppPackageFirmwareVersion to decide whether the firmware update
	/// row is removed.
	/// </summary>
	public System.Version DeviceFirmwareVersion { get; private set; } = deviceFirmwareVersion;
	public bool IsRenameEnabled
	{
		get;
		private set;
	} = isRenameEnabled;
	public bool IsAutomaticStreamingEnabled
	{
		get;
		private set;
	} = isAutomaticStreamingEnabled;

	public void SetDeviceUpdated(IAccessoryDevice device)
	{
		Device = device;
	}

	/// <summary>
	/// After a successful update, the settings page calls this after SetDeviceUpdated, passing the
	/// refreshed device's advertised version.
	/// </summary>
	public void SetDeviceFirmwareVersion(System.Version deviceFirmwareVersion)
	{
		DeviceFirmwareVersion = deviceFirmwareVersion;
	}
}
