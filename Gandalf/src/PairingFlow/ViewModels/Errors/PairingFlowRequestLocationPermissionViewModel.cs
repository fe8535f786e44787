/*
 * An error screen in the pairing flow that asks for location permission and clears itself once the
 * permission is granted. The primary button has two modes, held in a persisted user setting.
 * Before the first request it asks the OS for permission, and after that it opens the system
 * settings. On each app state change the when-in-use location permission is checked, and a grant
 * raises the cleared event. The subscription is made in Initialize and removed in WillUnload. The
 * secondary button hides both actions and asks the flow to exit.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Model.Managers;
using Persistence;

namespace Gandalf.PairingFlow.ViewModels.Errors
{
    public class PairingFlowRequestLocationPermissionViewModel : BasePairingFlowErrorViewModel
    {
        private readonly IAppStateManager _appStateManager;
        private readonly IPersistenceManager _persistenceManager;
        private readonly IOpenUrlService _openUrlService;

        /// <summary>
        /// Persisted, so once set, later visits show the settings button, not only this session;
        /// the default is false.
        /// </summary>
        private bool DidRequestLocationPermission
        {
            get => _persistenceManager.GetUserSettingAsBool("settings.location.didshowlocationpermissionrationale", false);
            set => _persistenceManager.SetUserSetting("settings.location.didshowlocationpermissionrationale", value);
        }

        private bool ButtonActionIsAllow => !DidRequestLocationPermission;

        public PairingFlowRequestLocationPermissionViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager, IAppStateManager appStateManager, IPersistenceManager persistenceManager, IOpenUrlService openUrlService) : base(navigationService, pairingFlowManager)
        {
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _openUrlService = openUrlService ?? throw new ArgumentNullException(nameof(openUrlService));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "location";
            Title.Text = new StringsIds("GCLocationPermissionTitle");
            Description.Text = new StringsIds("LocationPermissionBody");
            SecondaryActionVisible = true;

            Attach();
        }

        /// <summary>
        /// The label follows the current mode, so the button must be rebuilt after the mode
        /// changes, as DoPrimaryCommand does.
        /// </summary>
        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            var stringsIds = ButtonActionIsAllow ? "GCLocationPermissionAllowButtonLabel" : "GCAppSettingsButton";
            return base.CreatePrimaryButton(command, new StringsIds(stringsIds));
        }

        protected override async Task DoPrimaryCommand()
        {
            if (ButtonActionIsAllow)
            {
                // Set before the request so the mode switches even if the permission prompt is
                // dismissed.
                DidRequestLocationPermission = true;

                // Android 11 and above requests when-in-use location; older versions request
                // always-on location.
                if (H.Mobile.Platform.IsAndroid_11_OrAbove)
                {
                    await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }
                else
                {
                    await Permissions.RequestAsync<Permissions.LocationAlways>();
                }

                // Rebuilds the button so its label now shows the settings action.
                PrimaryAction = CreatePrimaryButton(new MvxAsyncCommand(DoPrimaryCommand));
            }
            else
            {
                await _openUrlService.OpenSettingsUrl();
            }
        }

        protected override ButtonViewModel CreateSecondaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreateSecondaryButton(command, new StringsIds("GCLocationPermissionExitButtonLabel"));
        }

        protected override Task DoSecondaryCommand()
        {
            PrimaryActionVisible = false;
            SecondaryActionVisible = false;
            PairingFlowManager.FlowNavigationEvents.RaiseUserRequestedExitPairingFlow();
            return Task.CompletedTask;
        }

        public override void WillUnload()
        {
            base.WillUnload();
            Detach();
        }

        private void Attach()
        {
            _appStateManager.AppStateChanged += AppStateManager_AppStateChanged;
        }

        private void Detach()
        {
            _appStateManager.AppStateChanged -= AppStateManager_AppStateChanged;
        }

        private void AppStateManager_AppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            // Re-checks on every app state change, so a permission granted outside this screen is
            // picked up.
            CheckStateAsync();
        }

        private async Task CheckStateAsync()
        {
            // Only the when-in-use status is checked here, whatever the platform version.
            var permissionStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (permissionStatus == PermissionStatus.Granted)
            {
                RaiseErrorCleared();
            }
        }
    }
}
