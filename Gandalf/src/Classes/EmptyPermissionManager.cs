/*
 * Implements the permission manager as a no-op. Location and Bluetooth are reported as granted and
 * enabled, the request-disabled flag reads false, and every method returns without acting.
 */
namespace Gandalf.Classes
{
    public class EmptyPermissionManager : IPermissionManager
    {
        public bool LocationPermissionIsGranted => true;
        public bool LocationPermissionRequestIsDisabled => false;
        public bool BluetoothPermissionsAreEnabled => true;

        public void RequestLocationPermissions(object activity)
        {
        }

        public void UpdatePermissionParameters(object activity)
        {
        }

        public void RequestLocationTurnOn()
        {

        }

        public void RequestBluetoothPermission()
        {
        }
    }
}
