/*
 * Base for modal dialogs in the pairing flow. Each instance registers itself as the current modal
 * with the flow navigation manager as soon as it is constructed, and it keeps the pairing
 * parameters it is prepared with.
 */
using System;
using Gandalf.Accessory.Base;
using Gandalf.Accessory.Pairing.Interfaces;
using MvvmCross.Navigation;

namespace Gandalf.Accessory.Pairing.Base
{
    public class BaseAccessoryPairingDialogViewModel : BaseAccessoryDialogViewModel<AccessoryPairingViewModelParameters>
    {
        protected readonly IAccessoryPairingManager _accessoryPairingManager;
        public BaseAccessoryPairingDialogViewModel(IMvxNavigationService navigationService, IAccessoryPairingManager accessoryPairingManager)
            : base(navigationService)
        {
            _accessoryPairingManager = accessoryPairingManager ?? throw new ArgumentNullException(nameof(accessoryPairingManager));
            // Registration happens in the constructor, so creating a dialog instance is enough to
            // make it current, even before Prepare runs.
            _accessoryPairingManager.FlowNavigationManager.RegisterModalViewModelAsCurrent(this);
        }

        public override void Prepare(AccessoryPairingViewModelParameters parameter)
        {
            base.Prepare(parameter);
            // Stored so subclasses can read the selected type and found device.
            Parameter = parameter;
        }
    }
}
