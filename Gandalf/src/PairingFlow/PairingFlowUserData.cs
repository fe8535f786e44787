using System;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.PairingFlow.ViewModels;
using CyveZo.App.Model.Managers.Scanning;

namespace Gandalf.PairingFlow
{
    /// <summary>
    /// Holds what the user chose during one pairing attempt, plus the scan pair that was picked.
    /// </summary>
    public class PairingFlowUserData : IPairingFlowUserData, ICloneable
    {
        public PairingFlowViewModelParameters ViewModelParameters { get; set; }
        public BleScanPair SelectedBleScanPair { get; set; }

        public PairingFlowUserData()
        {
            // Starts with NotSelected, so no type is assumed before the user or the device sets
            // one.
            ViewModelParameters = new PairingFlowViewModelParameters
            {
                HearingInstrumentType = PairingFlowHearingInstrumentType.NotSelected
            };
        }

        /// <summary>
        /// The copy shares ViewModelParameters and SelectedBleScanPair with the source, so changing
        /// a field of either object shows up in both copies.
        /// </summary>
        public object Clone()
        {
            // note that shallow copies are okay, as we throw away this copy in each instance of our pairing flow.
            return MemberwiseClone();
        }
    }
}
