/*
 * Pairing check result; OK is zero and reports no error.
 */
namespace Gandalf.Accessory.Pairing.ErrorDetection
{
    public enum AccessoryPairingFlowError
    {
        OK,
        BluetoothIsOff,
        BluetoothPermissionNotGiven,
        FailedHIsDisconnected
    }
}
