/*
 * Declares the pairing flow's version of the Android Bluetooth permission screen; all of its
 * behaviour comes from the generic base, closed over the pairing parameters type.
 */
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Accessory.Permissions.ViewModels;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Classes;
using Gandalf.Managers.OpenUrlManager;
using MvvmCross;
using MvvmCross.Navigation;
using CyveZo.App.Model.Managers;

namespace Gandalf.Accessory.Pairing.ViewModels.Errors
{
    public class AccesorryPairingBluetoothPermissionAndroidViewModel : BaseAccesorryBluetoothPermissionAndroidViewModel<AccessoryPairingViewModelParameters>
    {
        /// <summary>
        /// Stores nothing itself: the five services go unchanged to the base. The flow events
        /// passed on are the settings flow's interface, not the pairing flow's.
        /// </summary>
        public AccesorryPairingBluetoothPermissionAndroidViewModel(IMvxNavigationService navigationService,
                                                                    IPermissionManager permissionManager,
                                                                    IAppStateManager appStateManager,
                                                                    IAccessorySettingsFlowNavigationEvents flowNavigationEvents,
                                                                    IOpenUrlService openUrlService) : base(navigationService,
                                                                                                           permissionManager,
                                                                                                           appStateManager,
                                                                                                           flowNavigationEvents,
                                                                                                           openUrlService)
        {
        }
    }
}
