/*
 * Runs the phone-to-accessory pairing flow, carrying the user's choices across screens in
 * ViewModelParameters. StartAsync creates fresh parameters and opens accessory-type selection. The
 * chosen type is stored before the search screen opens, and the found device is stored before the
 * pair screen opens. A search timeout or a pairing failure opens a modal dialog instead. Events
 * that arrive before StartAsync has created the parameters are ignored.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Pairing.ViewModels;
using Gandalf.Accessory.Pairing.ViewModels.Dialogs;
using Gandalf.Managers.FlowNavigationManager;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Enums;
using MvvmCross.Navigation;
using Gandalf.Accessory.Pairing.Base;

namespace Gandalf.Accessory.Pairing.Managers
{
    public class AccessoryPairingFlowNavigationManagerForPhonePairing : AccessoryPairingFlowNavigationManager
    {
        public AccessoryPairingFlowNavigationManagerForPhonePairing(IMvxNavigationService navigationService, IGNPresenter presenter, IAccessoryPairingFlowNavigationEvents flowNavigationEvents) 
            : base(navigationService, presenter, flowNavigationEvents)
        {
        }

        protected override void AttachFlowNavigationEvents()
        {
            base.AttachFlowNavigationEvents();
            _flowNavigationEvents.DidSelectAccessoryType += FlowNavigationEvents_DidSelectAccessoryType;
            _flowNavigationEvents.SearchForAccessorySucceeded += FlowNavigationEvents_SearchForAccessorySucceeded;
            _flowNavigationEvents.SearchForAccessoryTimedOut += FlowNavigationEvents_SearchForAccessoryTimedOut;
            _flowNavigationEvents.PairingMobilePhoneWithAccessoryFailed += FlowNavigationEvents_PairingMobilePhoneWithAccessoryFailed;
        }

        protected override void DetachFlowNavigationEvents()
        {
            base.DetachFlowNavigationEvents();
            _flowNavigationEvents.DidSelectAccessoryType -= FlowNavigationEvents_DidSelectAccessoryType;
            _flowNavigationEvents.SearchForAccessorySucceeded -= FlowNavigationEvents_SearchForAccessorySucceeded;
            _flowNavigationEvents.SearchForAccessoryTimedOut -= FlowNavigationEvents_SearchForAccessoryTimedOut;
            _flowNavigationEvents.PairingMobilePhoneWithAccessoryFailed -= FlowNavigationEvents_PairingMobilePhoneWithAccessoryFailed;
        }
        public override async Task StartAsync()
        {
            // A new object on every start, including the restart on BluetoothEnabled, so any
            // earlier type or device is discarded.
            ViewModelParameters = new AccessoryPairingViewModelParameters();
            await NavigateAsync(typeof(AccessoryPairingSelectDeviceTypeViewModel));
        }

        private async void FlowNavigationEvents_DidSelectAccessoryType(object sender, AccessoryType e)
        {
            // Guards against the event arriving before StartAsync has run; nothing is stored and
            // no navigation happens.
            if(ViewModelParameters == null)
            {
                return;
            }
            // Set before navigating, because NavigateAsync hands this same object to the search
            // screen.
            ViewModelParameters.SelectedAccessoryType = e;
            await NavigateAsync(typeof(AccessoryPairingSearchForDeviceViewModel));
        }
        
        private async void FlowNavigationEvents_SearchForAccessoryTimedOut(object sender, EventArgs e)
        {
            // Opened modally; its SearchAgain button is handled by the base class, which only
            // closes the dialog.
            await NavigateAsync(typeof(AccessoryPairingCouldNotBeFoundDialogViewModel), false, true);
        }

        private async void FlowNavigationEvents_SearchForAccessorySucceeded(object sender, IAccessoryDevice e)
        {
            if(ViewModelParameters == null)
            {
                return;
            }
            // Stored first so the pair screen receives the device through the shared parameters.
            ViewModelParameters.FoundDevice = e;
            await NavigateAsync(typeof(AccessoryPairingPairWithDeviceViewModel));
        }

        private async void FlowNavigationEvents_PairingMobilePhoneWithAccessoryFailed(object sender, EventArgs e)
        {
            // Same modal failure dialog as in the magic-pairing flow, opened without a back
            // button.
            await NavigateAsync(typeof(AccessoryPairingFlowFailedDialogViewModel), false, true);
        }
    }
}
