/*
 * An error screen in the pairing flow shown while Bluetooth is off. It clears itself as soon as
 * the BLE manager reports any state other than POWERED_OFF. Both action buttons are shown only
 * where the platform helper says a turn-on request is possible, and the navigation-bar exit stays
 * available either way. Initialize subscribes to BLE state changes and checks the state at once,
 * and WillUnload unsubscribes.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using H.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.BLE;


namespace Gandalf.PairingFlow.ViewModels.Errors
{
    public class PairingFlowTurnOnBluetoothViewModel : BasePairingFlowErrorViewModel
    {
        private readonly IBLEManager _bleManager;
        private readonly IMobilePlatformHelper _mobilePlatformHelper;

        public PairingFlowTurnOnBluetoothViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager, IBLEManager bleManager, IMobilePlatformHelper mobilePlatformHelper) : base(navigationService, pairingFlowManager)
        {
            _bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
            _mobilePlatformHelper = mobilePlatformHelper ?? throw new ArgumentNullException(nameof(mobilePlatformHelper));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "bluetooth";
            Title.Text = new StringsIds("BluetoothEnableButtonText");
            Description.Text = new StringsIds("ErrorBluetoothConnectionBody");
            // Where the request is not possible, both buttons stay hidden and the user leaves
            // through the exit button.
            PrimaryActionVisible = _mobilePlatformHelper.CanRequestTurnOnBluetooth();
            SecondaryActionVisible = _mobilePlatformHelper.CanRequestTurnOnBluetooth();
            RightNavigationBarActionVisible = true;
            PairingFlowManager.FlowNavigationManager.ExitButtonIsEnabled = true;

            Attach();
            // Checked once right away, because Bluetooth may already be on when the screen loads
            // and then no state change event would arrive.
            CheckIfErrorIsCleared();
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreatePrimaryButton(command, new StringsIds("BluetoothEnableButtonText"));
        }

        protected override ButtonViewModel CreateSecondaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreateSecondaryButton(command, new StringsIds("GCLocationPermissionExitButtonLabel"));
        }

        protected override async Task DoPrimaryCommand()
        {
            // Only the Android helper can ask to turn Bluetooth on; with any other helper the
            // button does nothing.
            if (_mobilePlatformHelper is IMobilePlatformHelper.IDroidMobilePlatformHelper droidPlatformHelper)
            {
                await droidPlatformHelper.RequestTurnOnBluetoothService();
            }
        }

        protected override Task DoSecondaryCommand()
        {
            PrimaryActionVisible = false;
            SecondaryActionVisible = false;
            PairingFlowManager.FlowNavigationEvents.RaiseUserRequestedExitPairingFlow();
            // Returns a completed Task<bool>, which serves here as a plain Task.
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
        }

        private void Detach()
        {
            _bleManager.OnStateChanged -= BleManager_OnStateChanged;
        }

        private void BleManager_OnStateChanged(BLEState state)
        {
            CheckIfErrorIsCleared();
        }

        private void CheckIfErrorIsCleared()
        {
            // Any state other than POWERED_OFF counts as cleared, not only a powered-on one.
            if (_bleManager.State != BLEState.POWERED_OFF)
            {
                RaiseErrorCleared();
            }
        }
    }
}
