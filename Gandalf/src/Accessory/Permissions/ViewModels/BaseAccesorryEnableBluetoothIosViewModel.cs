/*
 * Asks the user on iOS to switch Bluetooth on, with a primary action that opens the Bluetooth
 * settings. The AppStateConfirmed handler is attached in Initialize and detached in WillUnload.
 * When the app comes back active and focused with Bluetooth on, or when the close action is used,
 * the pairing manager is stopped. The screen closes itself only if that stop reports false.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Pairing.Interfaces;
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
    public class BaseAccesorryEnableBluetoothIosViewModel<TParameter> : BaseStandardViewModel<TParameter>
    {
        private readonly IAppStateManager _appStateManager;
        private readonly IBLEManager _bleManager;
        private readonly IAccessoryPairingManager _accessoryPairingManager;
        private readonly IOpenUrlService _openUrlService;

        public BaseAccesorryEnableBluetoothIosViewModel(IMvxNavigationService navigationService,
            IBLEManager bleManager,
            IAppStateManager appStateManager,
            IAccessoryPairingManager accessoryPairingManager,
            IOpenUrlService urlService) : base(navigationService)
        {
            _bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
            _accessoryPairingManager = accessoryPairingManager ?? throw new ArgumentNullException(nameof(accessoryPairingManager));
            _openUrlService = urlService ?? throw new ArgumentNullException(nameof(urlService));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "bluetooth";
            NavigationBarTitleLabel.Text = new StringsIds("BluetoothEnableButtonText");
            Title.Text = new StringsIds("BluetoothEnableButtonText");
            Description.Text = new StringsIds("ACCBTOff");
            SecondaryActionVisible = false;
            PrimaryActionVisible = true;
            PrimaryAction.Label.Text = new StringsIds("MyCyvezoDirectStreamingBluetoothSettings");

            // Paired with the removal in WillUnload; the subscription holds a reference to this
            // instance, so without that removal the handler would keep firing after the screen
            // leaves.
            _appStateManager.AppStateConfirmed += _appStateManager_AppStateConfirmed;
        }

        public override void WillUnload()
        {
            base.WillUnload();
            _appStateManager.AppStateConfirmed -= _appStateManager_AppStateConfirmed;
        }

        protected override ButtonViewModel CreateRightNavigationBarButton(IMvxCommand command, StringsIds text = null, string iconName = "icon_close_m")
        {
            return base.CreateRightNavigationBarButton(command, text, iconName);
        }

        protected override async Task DoRightNavigationBarCommand()
        {
            // The base right-bar command is not called here; whether the screen closes depends
            // only on the result of Stop.
            var successfulStop = await _accessoryPairingManager.Stop();
            if (!successfulStop)
            {
                await NavigationService.Close(this);
            }
        }

        protected override async Task DoPrimaryCommand()
        {
            await base.DoPrimaryCommand();
            // Bluetooth settings open only after the base primary command has completed.
            _openUrlService.OpenBluetoothSettings();
        }

        /// <summary>
        /// An async void event handler, so the app state source does not wait for the stop or the
        /// close. All three conditions must hold: returning from settings with Bluetooth still off,
        /// or with the app not focused, leaves the screen open.
        /// </summary>
        private async void _appStateManager_AppStateConfirmed(object sender, AppStateChangedEventArgs e)
        {
            if (e.New.IsAppActive && e.New.IsAppFocused && _bleManager.State == BLEState.On)
            {
                var successfulStop = await _accessoryPairingManager.Stop();
                if (!successfulStop)
                {
                    await NavigationService.Close(this);
                }
            }
        }
    }
}
