/*
 * Binds the Android Bluetooth permission page to the accessory settings flow by fixing its
 * parameter type to AccessorySettingsFlowParameter. All behaviour comes from the base class.
 */
using Gandalf.Accessory.Permissions.ViewModels;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Classes;
using Gandalf.Managers.OpenUrlManager;
using MvvmCross.Navigation;
using CyveZo.App.Model.Managers;

namespace Gandalf.Accessory.Settings.Bluetooth
{
    public class AccesorrySettingsBluetoothPermissionAndroidViewModel : BaseAccesorryBluetoothPermissionAndroidViewModel<AccessorySettingsFlowParameter>
    {
        /// <summary>
        /// The services are passed through unchanged; the base constructor throws
        /// ArgumentNullException for any null one.
        /// </summary>
        public AccesorrySettingsBluetoothPermissionAndroidViewModel(IMvxNavigationService navigationService, IPermissionManager permissionManager, IAppStateManager appStateManager, IAccessorySettingsFlowNavigationEvents flowNavigationEvents, IOpenUrlService openUrlService)
            : base(navigationService, permissionManager, appStateManager, flowNavigationEvents, openUrlService)
        {
        }
    }
}
