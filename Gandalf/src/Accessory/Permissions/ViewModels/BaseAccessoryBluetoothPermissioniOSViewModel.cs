/*
 * Asks the user on iOS to grant the app Bluetooth access, with a primary action that opens the
 * app's own settings page. Initialize attaches the AppStateConfirmed handler and WillUnload
 * detaches it. When the app returns active and focused with Bluetooth on, or when the close action
 * is used, the pairing manager is stopped. The screen closes itself only if that stop returns
 * false.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Classes;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using CyveZo.App.BLE;
using CyveZo.App.Model.Managers;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.Accessory.Permissions.ViewModels
{
    public class BaseAccessoryBluetoothPermissioniOSViewModel<TParameter> : BaseStandardViewModel<TParameter>
    {
        private readonly IOpenUrlService _openUrlService;
        private readonly IBLEManager _bLEManager;
        /// <summary>
        /// Kept as its own field next to the base's navigation service and used for closing this
        /// screen.
        /// </summary>
        private readonly IMvxNavigationService _navigationService;
        private readonly IAppStateManager _appStateManager;
        private readonly IAccessorySettingsFlowNavigationEvents _flowNavigationEvents;
        private readonly IAccessoryPairingManager _accessoryPairingManager;
        public BaseAccessoryBluetoothPermissioniOSViewModel(
            IMvxNavigationService navigationService,
            IBLEManager bLEManager,
            IAppStateManager appStateManager,
            IAccessorySettingsFlowNavigationEvents flowNavigationEvents,
            IOpenUrlService openUrlService,
            IAccessoryPairingManager accessoryPairingManager) : base(navigationService)
        {
            _bLEManager = bLEManager ?? throw new ArgumentNullException(nameof(bLEManager));
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
            _flowNavigationEvents = flowNavigationEvents ?? throw new ArgumentNullException(nameof(flowNavigationEvents));
            _openUrlService = openUrlService ?? throw new ArgumentNullException(nameof(openUrlService));
            _accessoryPairingManager = accessoryPairingManager ?? throw new ArgumentNullException($"{nameof(_accessoryPairingManager)}");
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "bluetooth";
            NavigationBarTitleLabel.Text = new StringsIds("TODO UX", "Bluetooth Permission");
            Title.Text = new StringsIds("TODO UX", "Allow bluetooth in app settigns");
            Description.Text = new StringsIds("TODO UX", "Go to app settings to allow access to Bluetooth. Return to app when done.");
            PrimaryAction.Label.Text = new StringsIds("TODO UX", "Go to app settings");
            PrimaryActionVisible = true;

            // Paired with the removal in WillUnload, so the app state manager stops holding and
            // calling this instance after unload.
            _appStateManager.AppStateConfirmed += _appStateManager_AppStateChanged;
        }

        protected override async Task DoPrimaryCommand()
        {
            await base.DoPrimaryCommand();
            // Awaited after the base command. Unlike the Bluetooth-enable screen, this opens the
            // app's own settings page rather than the Bluetooth settings.
            await _openUrlService.OpenSettingsUrl();
        }

        public override void WillUnload()
        {
            base.WillUnload();
            _appStateManager.AppStateConfirmed -= _appStateManager_AppStateChanged;
        }

        protected override async Task DoRightNavigationBarCommand()
        {
            // Unlike the Bluetooth-enable screen, the base close behaviour runs first here, and
            // the pairing manager is stopped after it.
            await base.DoRightNavigationBarCommand();

            // A true result from Stop leaves the screen open; only a false result closes it.
            var successfulStop = await _accessoryPairingManager.Stop();
            if (!successfulStop)
            {
                await _navigationService.Close(this);
            }
        }

        /// <summary>
        /// Same test as the Bluetooth-enable screen: the app must be active and focused and
        /// Bluetooth must be on, otherwise the confirmation is ignored.
        /// </summary>
        private async void _appStateManager_AppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            if (e.New.IsAppActive && e.New.IsAppFocused && _bLEManager.State == BLEState.On)
            {
                var successfulStop = await _accessoryPairingManager.Stop();
                if (!successfulStop)
                {
                    await _navigationService.Close(this);
                }
            }
        }
    }
}
