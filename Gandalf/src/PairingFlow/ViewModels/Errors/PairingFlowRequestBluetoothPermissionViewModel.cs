/*
 * Error screen asking the user to allow Bluetooth. The primary button first starts the BLE
 * manager, and on Android 12 or above also requests the Bluetooth permission; after that it opens
 * the app settings instead. Initialize shows the secondary exit button and subscribes to BLE and
 * app-state changes, and WillUnload unsubscribes. Whenever either event fires, the error is
 * cleared once the BLE state is neither NotOn nor Unknown. The secondary button exits the pairing
 * flow.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using H.Mobile;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.BLE;
using CyveZo.App.Model.Managers;

namespace Gandalf.PairingFlow.ViewModels.Errors
{
    public class PairingFlowRequestBluetoothPermissionViewModel : BasePairingFlowErrorViewModel
    {
        private readonly IAppStateManager _appStateManager;
        private readonly IBLEManager _bleManager;
        private readonly IOpenUrlService _openUrlService;
        private readonly IPermissionManager _permissionManager;

        /// <summary>
        /// Set on the first allowing tap and never reset, so ButtonActionIsAllow stays false
        /// afterwards for this instance.
        /// </summary>
        private bool _didInitializeBleManager;

        /// <summary>
        /// Allow mode needs the BLE manager not yet started here, plus a platform-dependent state:
        /// off iOS the state must be NotOn, and on iOS it must be anything but NotOn. For example,
        /// on iOS with state Unknown and no tap yet the button allows, while with NotOn it opens
        /// settings.
        /// </summary>
        private bool ButtonActionIsAllow => !_didInitializeBleManager && (!Platform.IsIOS ? _bleManager.State == BLEState.NotOn : _bleManager.State != BLEState.NotOn);


        public PairingFlowRequestBluetoothPermissionViewModel(
            IMvxNavigationService navigationService, 
            IPairingFlowManager pairingFlowManager, 
            IAppStateManager appStateManager, 
            IBLEManager bleManager, 
            IOpenUrlService openUrlService,
            IPermissionManager permissionManager) : base(navigationService, pairingFlowManager)
        {
            _appStateManager = appStateManager ?? throw new System.ArgumentNullException(nameof(appStateManager));
            _bleManager = bleManager ?? throw new System.ArgumentNullException(nameof(bleManager));
            _openUrlService = openUrlService ?? throw new System.ArgumentNullException(nameof(openUrlService));
            _permissionManager = permissionManager ?? throw new System.ArgumentNullException(nameof(permissionManager));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "bluetooth";
            Title.Text = new StringsIds("GCAllowBluetoothTitle");    
            UpdateDescription();
            
            SecondaryActionVisible = true;
            RightNavigationBarActionVisible = true;
            PairingFlowManager.FlowNavigationManager.ExitButtonIsEnabled = true;

            Attach();
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            // Evaluated when the base builds the button, so the label matches the state at that
            // moment; DoPrimaryCommand relabels it later.
            var labelText = ButtonActionIsAllow ? "GCLocationPermissionAllowButtonLabel" : "GCAppSettingsButton";

            return base.CreatePrimaryButton(command, new StringsIds(labelText));
        }

        protected override async Task DoPrimaryCommand()
        {
            if (ButtonActionIsAllow)
            {
                _didInitializeBleManager = true;
                _bleManager.Initialize();

                if (Platform.IsAndroid_12_OrAbove) 
                {
                    _permissionManager.RequestBluetoothPermission();
                }

                // The label is swapped by hand and the change raised so the view redraws, because
                // CreatePrimaryButton is not called again.
                PrimaryAction.Label.Text = new StringsIds("GCAppSettingsButton");
                RaisePropertyChanged(() => PrimaryAction);
                UpdateDescription();
            }
            else
            {
                // Reached on later taps, or on the first tap when the state did not allow the
                // allow action.
                await _openUrlService.OpenSettingsUrl();
            }
        }

        protected override ButtonViewModel CreateSecondaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreateSecondaryButton(command, new StringsIds("GCLocationPermissionExitButtonLabel"));
        }

        protected override Task DoSecondaryCommand()
        {
            // Both buttons are hidden so they cannot be tapped again while the flow exits.
            PrimaryActionVisible = false;
            SecondaryActionVisible = false;

            PairingFlowManager.FlowNavigationEvents.RaiseUserRequestedExitPairingFlow();

            return Task.FromResult(true);
        }

        public override void WillUnload()
        {
            base.WillUnload();

            Detach();
        }

        private void Attach()
        {
            _bleManager.OnStateChanged += BleManager_OnStateChanged;
            _appStateManager.AppStateChanged += AppStateManager_AppStateChanged;
        }

        private void Detach()
        {
            _bleManager.OnStateChanged -= BleManager_OnStateChanged;            
            _appStateManager.AppStateChanged -= AppStateManager_AppStateChanged;
        }

        private void BleManager_OnStateChanged(BLEState state)
        {
            CheckState();
        }

        private void AppStateManager_AppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            // Returning to or leaving the app runs the same check as a BLE state change.
            CheckState();
        }

        private void CheckState()
        {
            // Unknown counts as not ready, so a change from NotOn to Unknown keeps the error, and
            // any other state clears it.
            if (_bleManager.State is not (BLEState.NotOn or BLEState.Unknown))
            {
                RaiseErrorCleared();
            }
        }

        private void UpdateDescription()
        {
            // Shares the same condition as the button label, so the description and the label
            // always switch together.
            if (ButtonActionIsAllow)
            {
                Description.Text = new StringsIds("ErrorBluetoothConnectionBodySingle");
            }
            else
            {
                Description.Text = new StringsIds("GCAllowBluetooth");
            }
        }
    }
}
