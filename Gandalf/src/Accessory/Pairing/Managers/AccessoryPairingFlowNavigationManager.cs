/*
 * Turns accessory-pairing flow events into screen navigation, and is the shared base for the
 * magic-pairing and phone-pairing flows. AttachFlowNavigationEvents subscribes handlers to the
 * shared event source, and DetachFlowNavigationEvents removes the same set. Each navigation made
 * through the Type-based NavigateAsync carries the current ViewModelParameters, so a subclass must
 * set that property before navigating if later screens need data. Dialog buttons only close the
 * current modal, a Bluetooth-enabled event restarts the flow through the subclass's StartAsync,
 * and ShowError maps a pairing error to a platform-specific screen.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Accessory.Pairing.ErrorDetection;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Pairing.ViewModels;
using Gandalf.Accessory.Pairing.ViewModels.Dialogs;
using Gandalf.Accessory.Pairing.ViewModels.Errors;
using Gandalf.Accessory.Permissions.ViewModels;
using Gandalf.Managers.FlowNavigationManager;
using MvvmCross;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Helpers;
using Microsoft.Maui.Devices;

namespace Gandalf.Accessory.Pairing.Managers
{
    public abstract class AccessoryPairingFlowNavigationManager : BaseFlowNavigationManager<AccessoryPairingViewModelParameters>
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AccessoryPairingManager>();
        /// <summary>
        /// Each subclass decides the first screen here; it also runs again whenever
        /// BluetoothEnabled is raised.
        /// </summary>
        public abstract Task StartAsync();
        /// <summary>
        /// One event source shared with the subclasses, which add their own handlers to it next to
        /// the ones below.
        /// </summary>
        protected IAccessoryPairingFlowNavigationEvents _flowNavigationEvents;

        /// <summary>
        /// Handed to every screen opened through NavigateAsync(Type, ...); the phone-pairing
        /// subclass creates a new instance in its StartAsync and fills it as the flow advances.
        /// </summary>
        public AccessoryPairingViewModelParameters ViewModelParameters { get; set; }

        public AccessoryPairingFlowNavigationManager(MvvmCross.Navigation.IMvxNavigationService navigationService, IGNPresenter presenter, IAccessoryPairingFlowNavigationEvents flowNavigationEvents) : base(navigationService, presenter)
        {
            // Failing here at construction keeps every handler below from dereferencing a null
            // event source.
            _flowNavigationEvents = flowNavigationEvents ?? throw new ArgumentNullException(nameof(flowNavigationEvents));
        }

        /// <summary>
        /// Each += here needs a matching -= in DetachFlowNavigationEvents; attaching twice without
        /// detaching would make every handler run twice per event.
        /// </summary>
        protected override void AttachFlowNavigationEvents()
        {
            _flowNavigationEvents.UserTappedCancelPairingNavigationBarItem += FlowNavigationEvents_UserTappedCancelPairingNavigationBarItem;
            _flowNavigationEvents.CancelPairingDialog_Resume += FlowNavigationEvents_CancelPairingDialog_Resume;
            _flowNavigationEvents.CouldNotBeFoundDialog_SearchAgain += FlowNavigationEvents_CouldNotBeFoundDialog_SearchAgain;
            _flowNavigationEvents.PairingFailedDialog_Retry += FlowNavigationEvents_PairingFailedDialog_Retry;
            _flowNavigationEvents.HearingInstrumentsNotConnectedDialog_TryAgain += FlowNavigationEvents_HIsNotConnectedDialog_TryAgain;
            _flowNavigationEvents.BluetoothEnabled += FlowNavigationEvents_BluetoothEnabled;
        }

        protected override void DetachFlowNavigationEvents()
        {
            _flowNavigationEvents.UserTappedCancelPairingNavigationBarItem -= FlowNavigationEvents_UserTappedCancelPairingNavigationBarItem;
            _flowNavigationEvents.CancelPairingDialog_Resume -= FlowNavigationEvents_CancelPairingDialog_Resume;
            _flowNavigationEvents.CouldNotBeFoundDialog_SearchAgain -= FlowNavigationEvents_CouldNotBeFoundDialog_SearchAgain;
            _flowNavigationEvents.PairingFailedDialog_Retry -= FlowNavigationEvents_PairingFailedDialog_Retry;
            _flowNavigationEvents.HearingInstrumentsNotConnectedDialog_TryAgain -= FlowNavigationEvents_HIsNotConnectedDialog_TryAgain;
            _flowNavigationEvents.BluetoothEnabled -= FlowNavigationEvents_BluetoothEnabled;
        }

        /// <summary>
        /// Builds the navigation parameters from the target type, the back-button flag and the
        /// current ViewModelParameters. For example, a cancel tap calls it with (cancel dialog
        /// type, false, true), which gives a modal with no back button.
        /// </summary>
        protected async Task NavigateAsync(Type viewModelType, bool backButtonIsEnabled = false, bool isModal = false)
        {
            await NavigateAsync(new FlowNavigationParameters<AccessoryPairingViewModelParameters>(viewModelType, backButtonIsEnabled, ViewModelParameters), isModal);
        }

        /// <summary>
        /// Event handlers must return void, so navigation runs fire-and-forget from the event's
        /// point of view.
        /// </summary>
        private async void FlowNavigationEvents_UserTappedCancelPairingNavigationBarItem(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(AccessoryPairingCancelFlowDialogViewModel), false, true);
        }

        /// <summary>
        /// Resume only dismisses the cancel dialog, which leaves the screen beneath it as it was.
        /// </summary>
        private async void FlowNavigationEvents_CancelPairingDialog_Resume(object sender, EventArgs e)
        {
            await CloseCurrentModalViewModelAsync();
        }

        private async void FlowNavigationEvents_CouldNotBeFoundDialog_SearchAgain(object sender, EventArgs e)
        {
            await CloseCurrentModalViewModelAsync();
        }

        /// <summary>
        /// Virtual so a subclass can give Retry more than closing the dialog; by default it only
        /// closes it.
        /// </summary>
        protected virtual async void FlowNavigationEvents_PairingFailedDialog_Retry(object sender, EventArgs e)
        {
            await CloseCurrentModalViewModelAsync();
        }

        private async void FlowNavigationEvents_HIsNotConnectedDialog_TryAgain(object sender, EventArgs e)
        {
            await CloseCurrentModalViewModelAsync();
        }

        /// <summary>
        /// Restarts the flow from the subclass's first screen once the user has turned Bluetooth
        /// on.
        /// </summary>
        private void FlowNavigationEvents_BluetoothEnabled(object sender, EventArgs e)
        {
           StartAsync();
        }

        /// <summary>
        /// Opens the error screen as a full, non-modal screen without a back button, using the
        /// current ViewModelParameters.
        /// </summary>
        public async Task ShowError(AccessoryPairingFlowError pairingFlowErrorEnum)
        {
            Logger.Trace($"ShowError: {pairingFlowErrorEnum}");

            Type errorViewModelType = null;

            switch (pairingFlowErrorEnum)
            {
                case AccessoryPairingFlowError.BluetoothIsOff:
                    // On iOS this is the generic base view model closed over the pairing
                    // parameters; on any other platform it is the Android screen.
                    errorViewModelType = DeviceInfo.Platform == DevicePlatform.iOS ? typeof(BaseAccesorryEnableBluetoothIosViewModel<AccessoryPairingViewModelParameters>)
                                                                                    : typeof(AccesorryPairingEnableBluetoothAndroidViewModel);
                    break;

                case AccessoryPairingFlowError.BluetoothPermissionNotGiven:
                    errorViewModelType = DeviceInfo.Platform == DevicePlatform.iOS ? typeof(BaseAccessoryBluetoothPermissioniOSViewModel<AccessoryPairingViewModelParameters>)
                                                                                    : typeof(AccesorryPairingBluetoothPermissionAndroidViewModel);
                                                                                    
                    break;

                case AccessoryPairingFlowError.FailedHIsDisconnected:
                    errorViewModelType = typeof(AccessoryPairingErrorHINotConnectedViewModel);
                    break;

                default:
                    // Any error not listed above throws before navigating, so no screen is shown
                    // for it.
                    throw new NotImplementedException();
            }
            await NavigateAsync(errorViewModelType);
        }
    }
}
