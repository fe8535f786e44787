/*
 * Pairing problem reporter. PerformErrorCheckAsync yields one error value. RaiseError and
 * RaiseErrorCleared pair with OnError and ErrorCleared. ErrorFlags holds combinable flags that
 * callers can set.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Pairing.ErrorDetection;

namespace Gandalf.Accessory.Pairing.Interfaces
{
    public interface IAccessoryPairingFlowErrorReporter
    {
        event EventHandler<AccessoryPairingFlowError> OnError;
        event EventHandler ErrorCleared;

        AccessoryPairingFlowErrorReporterFlags ErrorFlags { get; set; }

        void RaiseError(AccessoryPairingFlowError error);

        void RaiseErrorCleared();

        Task<AccessoryPairingFlowError> PerformErrorCheckAsync();

        void DisposeReporter();
    }
}
