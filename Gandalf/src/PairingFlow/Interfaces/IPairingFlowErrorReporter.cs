/*
 * Contract that raises and clears pairing-flow errors through events and runs an asynchronous
 * check giving the error value found.
 */
using Gandalf.Common;
using Gandalf.PairingFlow.ErrorDetection;
using Gandalf.PairingFlow.Managers;
using Gandalf.PairingFlow.ViewModels;
using System;
using System.Threading.Tasks;

namespace Gandalf.PairingFlow.Interfaces
{
    public interface IPairingFlowErrorReporter
    {
        event EventHandler<PairingFlowErrorEnum> OnError;
        event EventHandler ErrorCleared;
        void RaiseError(PairingFlowErrorEnum error);
        void RaiseErrorCleared();
        Task<PairingFlowErrorEnum> PerformErrorCheckAsync();
    }
}
