/*
 * Pairs each pairing-flow navigation event with a Raise method, so one party signals a user step
 * and others subscribe; most events carry no data, and one carries the chosen instrument type.
 */
using System;
using Gandalf.PairingFlow.ViewModels;

namespace Gandalf.PairingFlow.Interfaces
{
    public interface IPairingFlowNavigationEvents
    {
        event EventHandler PairingCompleted;
        void RaisePairingCompleted();

        event EventHandler UserDidSelectHearingAidsFromScanResult;
        void RaiseUserDidSelectHearingAidsFromScanResult();

        event EventHandler UserRequestedExitPairingFlow;
        void RaiseUserRequestedExitPairingFlow();

        event EventHandler UserTappedContinueToPairingCompleted;
        void RaiseUserTappedContinueToPairingCompleted();

        event EventHandler UserTappedContinueToUseHearingAidsPairedInMFiSettings;
        void RaiseUserTappedContinueToUseHearingAidsPairedInMFiSettings();

        event EventHandler UserTappedContinueToCreateTrustedBond;
        void RaiseUserTappedContinueToCreateTrustedBond();

        /// <summary>
        /// The only event with a payload, carrying the PairingFlowHearingInstrumentType picked,
        /// whose enum also holds NotSelected, so handlers may receive it.
        /// </summary>
        event EventHandler<PairingFlowHearingInstrumentType> UserDidSelectHearingInstrumentType;
        void RaiseUserDidSelectHearingInstrumentType(PairingFlowHearingInstrumentType hearingInstrumentType);

        event EventHandler UserTappedContinueToRestartHearingInstrumentsStep1;
        void RaiseUserTappedContinueToRestartHearingInstrumentsStep1();

        event EventHandler UserTappedContinueToRestartHearingInstrumentsStep2;
        void RaiseUserTappedContinueToRestartHearingInstrumentsStep2();

        event EventHandler UserTappedGoToDemoMode;
        void RaiseUserTappedGoToDemoMode();
    }
}
