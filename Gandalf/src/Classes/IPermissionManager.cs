/*
 * Reports location and Bluetooth permission state and requests these permissions; the activity
 * parameters are plain objects, so no platform type appears in the contract.
 */
namespace Gandalf.Classes;

public enum PermissionEnum
{
    /// <summary>
    /// Location starts at 1, so the default zero value matches no member.
    /// </summary>
    Location = 1,
    Bluetooth
}

public interface IPermissionManager
{
    bool LocationPermissionIsGranted { get; }
    bool LocationPermissionRequestIsDisabled { get; }
    bool BluetoothPermissionsAreEnabled { get; }

    void RequestLocationPermissions(object activity);
    void UpdatePermissionParameters(object activity);
    void RequestBluetoothPermission();
    void RequestLocationTurnOn();
}
