/*
 * Contract for pairing-flow user data holding view-model parameters and the selected scan pair,
 * cloneable for snapshots.
 */
using Gandalf.PairingFlow.ViewModels;
using CyveZo.App.Model.Managers.Scanning;
using CyveZo.XPlatform.Ble.Contracts.Managers;
using System;

namespace Gandalf.PairingFlow.Interfaces
{
    public interface IPairingFlowUserData : ICloneable
    {
        PairingFlowViewModelParameters ViewModelParameters { get; set; }

        BleScanPair SelectedBleScanPair { get; set; }
    }
}
