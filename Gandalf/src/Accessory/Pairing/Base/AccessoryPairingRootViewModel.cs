/*
 * View model at the root of the accessory pairing flow; it exposes the pairing manager it is given
 * and rejects a null one.
 */
using System;
using Gandalf.Accessory.Pairing.Interfaces;
using MvvmCross.ViewModels;

namespace Gandalf.Accessory.Pairing.Base
{
    public class AccessoryPairingRootViewModel : MvxViewModel
    {
        public readonly IAccessoryPairingManager AccessoryPairingManager;

        public AccessoryPairingRootViewModel(IAccessoryPairingManager accessoryPairingManager)
        {
            // Fails at construction, so a root view model always holds a manager.
            AccessoryPairingManager = accessoryPairingManager ?? throw new ArgumentNullException(nameof(accessoryPairingManager));
        }
    }
}
