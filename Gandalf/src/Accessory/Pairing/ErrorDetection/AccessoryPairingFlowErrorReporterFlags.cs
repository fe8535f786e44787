/*
 * These are bit flags, so several pairing problems combine in one value, and None clears all of
 * them.
 */
using System;

namespace Gandalf.Accessory.Pairing.ErrorDetection
{
    [Flags]
    public enum AccessoryPairingFlowErrorReporterFlags
    {
        None = 0,
        BLEOff = 1,
        BLEPermissionDenied = 2,
        HIsDisconnected = 4,
        LocationServicesDisabled = 8
    }
}
