/*
 * View model that only holds the firmware update manager given to its constructor, rejecting null,
 * and exposes it as a public read-only field.
 */
using Gandalf.Accessory.FirmwareUpdate.Interfaces;
using MvvmCross.ViewModels;
using System;

namespace Gandalf.Accessory.FirmwareUpdate.Base;

public class AccessoryFirmwareUpdateRootViewModel : MvxViewModel
{
    public readonly IAccessoryFirmwareUpdateManager AccessoryFirmwareUpdateManager;

    public AccessoryFirmwareUpdateRootViewModel(IAccessoryFirmwareUpdateManager accessoryFirmwareUpdateManager)
    {
        AccessoryFirmwareUpdateManager = accessoryFirmwareUpdateManager ?? throw new ArgumentNullException(nameof(accessoryFirmwareUpdateManager));
    }
}
