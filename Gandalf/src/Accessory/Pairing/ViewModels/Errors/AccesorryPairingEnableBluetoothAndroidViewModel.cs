/*
 * Adapts the shared Android enable-Bluetooth screen to pairing: the base does the Bluetooth work
 * and reports to the settings flow events, and this subclass also tells the pairing flow once
 * Bluetooth is on.
 */
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Permissions.ViewModels;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Classes;
using H.Interfaces;
using MvvmCross.Navigation;
using CyveZo.App.BLE;

namespace Gandalf.Accessory.Pairing.ViewModels.Errors
{
    public class AccesorryPairingEnableBluetoothAndroidViewModel : BaseAccesorryEnableBluetoothAndroidViewModel<AccessoryPairingViewModelParameters>
    {
        /// <summary>
        /// Kept here because the base receives only the settings flow's events.
        /// </summary>
        private readonly IAccessoryPairingFlowNavigationEvents _accessoryPairingFlowNavigationEvents;
        public AccesorryPairingEnableBluetoothAndroidViewModel(IMvxNavigationService navigationService,
                                                               IMobilePlatformHelper mobilePlatformHelper,
                                                               IBLEManager bleManager,
                                                               IAccessorySettingsFlowNavigationEvents flowNavigationEvents,
                                                               IAccessoryPairingFlowNavigationEvents accessoryPairingFlowNavigationEvents
                                                               ) : base(navigationService, mobilePlatformHelper, bleManager, flowNavigationEvents)
        {
            _accessoryPairingFlowNavigationEvents = accessoryPairingFlowNavigationEvents;
        }

        /// <summary>
        /// The base handling runs first and the pairing flow is told afterwards; reversing the
        /// order would raise the pairing event before the base's own work.
        /// </summary>
        protected override void OnBluetoothEnabled()
        {
           base.OnBluetoothEnabled();
            _accessoryPairingFlowNavigationEvents.RaiseBluetoothEnabled();
        }
    }
}
