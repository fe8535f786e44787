/*
 * Acts as the shared hub for pairing-flow navigation events. Screens call the Raise methods when
 * the user acts, and the navigation manager subscribes to the events to pick the next screen. Each
 * Raise method fires its event synchronously with this instance as sender, so the handlers run
 * before the Raise call returns.
 */
using System;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.PairingFlow.ViewModels;
using CyveZo.App.Common.Logging;

namespace Gandalf.PairingFlow
{
    public class PairingFlowNavigationEvents : IPairingFlowNavigationEvents
    {
        private static readonly ILogger Logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<PairingFlowNavigationEvents>();

        public event EventHandler PairingCompleted;
        public event EventHandler UserDidSelectHearingAidsFromScanResult;
        /// <summary>
        /// Raised by the Exit command of the exit confirmation dialog in the navigation manager.
        /// </summary>
        public event EventHandler UserRequestedExitPairingFlow;
        /// <summary>
        /// The navigation manager turns this into its own Completed event and does not navigate.
        /// </summary>
        public event EventHandler UserTappedContinueToPairingCompleted;
        public event EventHandler UserTappedContinueToUseHearingAidsPairedInMFiSettings;
        public event EventHandler UserTappedContinueToCreateTrustedBond;
        public event EventHandler UserTappedContinueToRestartHearingInstrumentsStep1;
        public event EventHandler UserTappedContinueToRestartHearingInstrumentsStep2;
        /// <summary>
        /// The only event with a payload: the instrument type the user picked, which the manager
        /// stores in the view model parameters before moving on.
        /// </summary>
        public event EventHandler<PairingFlowHearingInstrumentType> UserDidSelectHearingInstrumentType;
        public event EventHandler UserTappedGoToDemoMode;

        public void RaisePairingCompleted()
        {
            PairingCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseUserDidSelectHearingAidsFromScanResult()
        {
            UserDidSelectHearingAidsFromScanResult?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseUserRequestedExitPairingFlow()
        {
            UserRequestedExitPairingFlow?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseUserTappedContinueToUseHearingAidsPairedInMFiSettings()
        {
            UserTappedContinueToUseHearingAidsPairedInMFiSettings?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseUserTappedContinueToCreateTrustedBond()
        {
            UserTappedContinueToCreateTrustedBond?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseUserTappedContinueToPairingCompleted()
        {
            UserTappedContinueToPairingCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The selected type is passed straight through as the event argument.
        /// </summary>
        public void RaiseUserDidSelectHearingInstrumentType(PairingFlowHearingInstrumentType hearingInstrumentType)
        {
            UserDidSelectHearingInstrumentType.Invoke(this, hearingInstrumentType);
        }

        public void RaiseUserTappedContinueToRestartHearingInstrumentsStep1()
        {
            UserTappedContinueToRestartHearingInstrumentsStep1.Invoke(this, EventArgs.Empty);
        }

        public void RaiseUserTappedContinueToRestartHearingInstrumentsStep2()
        {
            UserTappedContinueToRestartHearingInstrumentsStep2.Invoke(this, EventArgs.Empty);
        }

        public void RaiseUserTappedGoToDemoMode()
        {
            UserTappedGoToDemoMode?.Invoke(this, EventArgs.Empty);
        }
    }
}
