/*
 * Contract for the pairing-flow manager exposing navigation events, the error reporter, scanning
 * and navigation managers, current user data with snapshot support, state flags, activation and a
 * completion event.
 */
using System;
using Gandalf.PairingFlow.ErrorDetection;
using Gandalf.PairingFlow.Scanning;

namespace Gandalf.PairingFlow.Interfaces
{
    public interface IPairingFlowManager
    {
        event EventHandler PairingFlowCompleted;

        IPairingFlowNavigationEvents FlowNavigationEvents { get; }

        IPairingFlowErrorReporter PairingFlowErrorReporter { get; }

        IPairingFlowUserData PairingFlowUserData { get; set; }

        IPairingFlowUserData PairingFlowUserDataSnapshot { get; }

        ScanningCoordinator ScanningCoordinator { get; }

        PairingFlowNavigationManager FlowNavigationManager { get; }

        bool IsActivatePairingFlowRequested { get; }

        bool IsPairingFlowActive { get; }

        bool ShouldScan { get; }

        bool IsCreatingTrustedBond { get; }

        void ActivatePairingFlow();

        /// <summary>
        /// The user data type is ICloneable, so a snapshot can be a separate copy that later edits
        /// to the live data leave untouched.
        /// </summary>
        void CreatePairingFlowUserDataSnapshot();

        void RestorePairingFlowUserDataSnapshot();
    }
}
