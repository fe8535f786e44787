/*
 * Binds the Android enable-Bluetooth page to the accessory settings flow by fixing its parameter
 * type to AccessorySettingsFlowParameter; all behaviour comes from the base class.
 */
using H.Interfaces;
using Gandalf.Accessory.Permissions.ViewModels;
using Gandalf.Accessory.Settings.Page.Base;
using MvvmCross.Navigation;
using CyveZo.App.BLE;
using Gandalf.Accessory.Settings.Interfaces;

namespace Gandalf.Accessory.Settings.Bluetooth
{
    public class AccesorrySettingsEnableBluetoothAndroidViewModel
        : BaseAccesorryEnableBluetoothAndroidViewModel<AccessorySettingsFlowParameter>
    {
        /// <summary>
        /// The base constructor throws ArgumentNullException for a null helper, BLE manager or
        /// events object.
        /// </summary>
        public AccesorrySettingsEnableBluetoothAndroidViewModel(IMvxNavigationService navigationService, IMobilePlatformHelper mobilePlatformHelper, IBLEManager bleManager, IAccessorySettingsFlowNavigationEvents flowNavigationEvents)
            : base(navigationService, mobilePlatformHelper, bleManager,flowNavigationEvents)
        {
        }
    }
}
