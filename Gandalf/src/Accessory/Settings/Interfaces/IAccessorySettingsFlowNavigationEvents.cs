/*
 * Event hub for the accessory settings flow. Each event is paired with a Raise method so that
 * permission and Bluetooth changes, search results, back, exit and deletion reach subscribers
 * through one object.
 */
using System;

using Gandalf.Accessory.Settings.Page.Base;

namespace Gandalf.Accessory.Settings.Interfaces;

public interface IAccessorySettingsFlowNavigationEvents
{
    event EventHandler PermissionGranted;
    void RaisePermissionGranted();

    event EventHandler BluetoothEnabled;
    void RaiseBluetoothEnabled();

    event EventHandler<AccessoryEventArgs> AccessoryFound;
    /// <summary>
    /// Raise takes an AccessorySettingsFlowParameter, but the event is typed with
    /// AccessoryEventArgs, so an implementation has to build those args to raise it.
    /// </summary>
    void RaiseAccessoryFound(AccessorySettingsFlowParameter accessoryFound);

    event EventHandler AccessoryNotFound;
    void RaiseAccessoryNotFound();

    event EventHandler AccessoryNotMagicPaired;
    void RaiseAccessoryNotMagicPaired();

    event EventHandler UserPressedTryAgainNotFoundDevice;
    void RaiseUserPressedTryAgainNotFoundDevice();

    event EventHandler UserTappedBackButton;
    void RaiseUserTappedBackButton();

    event EventHandler UserTappedExitButton;
    void RaiseUserTappedExitButton();

    event EventHandler DeviceDeleted;
    void RaiseDeviceDeleted();
}
