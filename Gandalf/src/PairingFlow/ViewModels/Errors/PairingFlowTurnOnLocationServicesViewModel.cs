/*
 * An error screen in the pairing flow shown while device location services are off. It checks
 * again only when the app state changes, and raises the cleared event once the location manager
 * reports geolocation as enabled. The subscription starts in Initialize and ends in WillUnload.
 * The primary button asks the Android helper to turn location services on. The secondary button
 * hides both actions and asks the flow to exit.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Location;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using H.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Model.Managers;


namespace Gandalf.PairingFlow.ViewModels.Errors
{
    public class PairingFlowTurnOnLocationServicesViewModel : BasePairingFlowErrorViewModel
    {
        private readonly IAppStateManager _appStateManager;
        private readonly ILocationManager _locationManager;
        private readonly IMobilePlatformHelper _mobilePlatformHelper;

        public PairingFlowTurnOnLocationServicesViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager, IAppStateManager appStateManager, ILocationManager locationManager, IMobilePlatformHelper mobilePlatformHelper) : base(navigationService, pairingFlowManager)
        {
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
            _locationManager = locationManager ?? throw new ArgumentNullException(nameof(locationManager));
            _mobilePlatformHelper = mobilePlatformHelper ?? throw new ArgumentNullException(nameof(mobilePlatformHelper));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "location";
            Title.Text = new StringsIds("GCgpsPermissionTitle");
            // Unlike the Bluetooth screen, no check is made at once here, so the error stays until
            // the next app state change.
            SecondaryActionVisible = true;
            RightNavigationBarActionVisible = true;
            PairingFlowManager.FlowNavigationManager.ExitButtonIsEnabled = true;

            Attach();
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreatePrimaryButton(command, new StringsIds("GCLocationPermissionAllowButtonLabel"));
        }

        protected override ButtonViewModel CreateSecondaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreateSecondaryButton(command, new StringsIds("GCLocationPermissionExitButtonLabel"));
        }

        protected override async Task DoPrimaryCommand()
        {
            // Only the Android helper can request location services; on other platforms the button
            // has no effect.
            if (_mobilePlatformHelper is IMobilePlatformHelper.IDroidMobilePlatformHelper droidPlatformHelper)
            {
                await droidPlatformHelper.RequestTurnOnLocationServiceAsync();
            }
        }

        protected override Task DoSecondaryCommand()
        {
            // Both actions are hidden before the exit is raised, so neither can be pressed again
            // while the flow is leaving.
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
            // If geolocation is still off when the event fires, nothing happens and the screen
            // waits for the next change.
            if (_locationManager.IsGeolocationEnabled)
            {
                RaiseErrorCleared();
            }
        }
    }
}
