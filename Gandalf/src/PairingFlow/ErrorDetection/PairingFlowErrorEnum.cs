/*
 * Lists pairing-flow outcomes, with OK first as the default zero value, followed by detected
 * states such as Bluetooth and permission problems and scan, bond, support, connection and timeout
 * failures.
 */
namespace Gandalf.PairingFlow.ErrorDetection
{
    public enum PairingFlowErrorEnum
    {
        OK,
        RestartEntryFlowDontShowError,
        BluetoothIsOff,
        BluetoothIsUnauthorized,
        LocationPermissionIsMissing,
        GeolocationIsDisabled,

        HearingAidsNotFoundDuringScanning,
        FailedOnlySupportedByOtherApp,
        BondingFailed,
        ScanningException,
        FailedUnsupportedHIs,
        FailedNoPairedHIs,
        FailedTrustedBondAuthNotAccepted,
        FailedTrustedBondAuthBlocked,
        FailedHIsDisconnected,
        FailedUnexpectedError,
        FailedTimeout,
        SupportedBySuggestedApp
    }
}
