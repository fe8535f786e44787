/*
 * Holds the pairing flow manager for the root screen of the flow, and rejects a null manager at
 * construction.
 */
using System;
using Gandalf.PairingFlow.Interfaces;
using MvvmCross.ViewModels;

namespace Gandalf.PairingFlow.ViewModels
{
    public class PairingFlowRootViewModel : MvxViewModel
    {
        public IPairingFlowManager PairingFlowManager { get; }

        public PairingFlowRootViewModel(IPairingFlowManager pairingFlowManager)
        {
            this.PairingFlowManager=pairingFlowManager?? throw new ArgumentNullException(nameof(pairingFlowManager));
        }
    }
}
