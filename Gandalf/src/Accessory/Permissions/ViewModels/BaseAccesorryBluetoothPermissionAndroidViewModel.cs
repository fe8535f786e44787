/*
 * Shows an Android screen that asks for the Bluetooth permission and closes itself once the
 * permission is on. Initialize fills in the first-step texts and subscribes to app state
 * confirmations, and WillUnload removes that subscription. The primary button works in two steps.
 * The first tap requests the permission and swaps the texts to a second step whose button opens
 * the system settings, and later taps open the settings. When the app is active and focused again
 * with the permission enabled, the page closes itself through the navigation service.
 */
using System.Threading.Tasks;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Classes;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Model.Managers;

namespace Gandalf.Accessory.Permissions.ViewModels
{
    public class BaseAccesorryBluetoothPermissionAndroidViewModel<TParameter>
	    : BaseStandardViewModel<TParameter>
    {
	    private readonly IOpenUrlService _openUrlService;
	    private readonly IPermissionManager _permissionManager;
		private readonly IMvxNavigationService _navigationService;
		private readonly IAppStateManager _appStateManager;
		private readonly IAccessorySettingsFlowNavigationEvents _flowNavigationEvents;

        public BaseAccesorryBluetoothPermissionAndroidViewModel(IMvxNavigationService navigationService,
            IPermissionManager permissionManager, IAppStateManager appStateManager, IAccessorySettingsFlowNavigationEvents flowNavigationEvents, IOpenUrlService openUrlService)
            : base(navigationService)
        {
	        _permissionManager = permissionManager ?? throw new System.ArgumentNullException(nameof(permissionManager));
	        _navigationService = navigationService ?? throw new System.ArgumentNullException(nameof(navigationService));
	        _appStateManager = appStateManager ?? throw new System.ArgumentNullException(nameof(appStateManager));
	        _flowNavigationEvents = flowNavigationEvents ?? throw new System.ArgumentNullException(nameof(flowNavigationEvents));
	        _openUrlService = openUrlService ?? throw new System.ArgumentNullException(nameof(openUrlService));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "bluetooth";
            NavigationBarTitleLabel.Text = new StringsIds("GCAllowBluetoothTitle");
            Title.Text = new StringsIds("GCAllowBluetoothTitle");
            Description.Text = new StringsIds("ACCBTOff");
            PrimaryAction.Label.Text = new StringsIds("ConnectivityButtonOK");
            PrimaryActionVisible = true;

            // This handler is what closes the page after the user grants the permission in the
            // settings app. It must be removed in WillUnload, or the app state manager keeps a
            // reference to this page.
            _appStateManager.AppStateConfirmed += _appStateManager_AppStateChanged;
        }

        public override void WillUnload()
        {
            base.WillUnload();
            _appStateManager.AppStateConfirmed -= _appStateManager_AppStateChanged;
        }

        protected override async Task DoPrimaryCommand()
        {
            await base.DoPrimaryCommand();

            // The current title marks the step: it equals the initial title only before the first
            // tap, because this branch replaces it with the header text. Both sides are
            // lower-cased, so letter case does not matter.
            if (Title.Text.Text.ToLower() == Resources.Strings.GCAllowBluetoothTitle.ToLower())
            {
                _permissionManager.RequestBluetoothPermission();

                Title.Text = new StringsIds("GCAllowBluetoothHeader");
                Description.Text = new StringsIds("GCAllowBluetooth");
                PrimaryAction.Label.Text = new StringsIds("GCAppSettingsButton");
            }
            else
            {
                await _openUrlService.OpenSettingsUrl();
            }
        }

        protected override async Task DoRightNavigationBarCommand()
        {
            await base.DoRightNavigationBarCommand();
	        await _navigationService.Close(this);
        }

        /// <summary>
        /// This runs as async void from the event, so an exception from Close does not reach the
        /// raiser. All three conditions must hold: returning to the app while the permission is
        /// still off leaves the page open.
        /// </summary>
        private async void _appStateManager_AppStateChanged(object sender, AppStateChangedEventArgs e)
        {
	        if (e.New.IsAppActive && e.New.IsAppFocused && _permissionManager.BluetoothPermissionsAreEnabled)
	        {
		        await _navigationService.Close(this);
	        }
        }
    }
}
