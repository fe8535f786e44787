/*
 * Drives the camera-permission screen of the FitPic flow in two modes, chosen by a persisted flag.
 * Before the first request, the primary button asks the OS for camera access. Afterwards, the
 * button label and description point the user to the system settings instead. Initialize fills the
 * texts and subscribes to app-state changes, and WillUnload unsubscribes. On each app-state change
 * the handler checks camera access and, once it is allowed, raises the grant event on the shared
 * flow navigation events at most once per instance.
 */
using System;
using System.Threading.Tasks;
using CyveZo.App.Model.Managers;
using Gandalf.Classes;
using Gandalf.FitPic.Interfaces;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.ViewModels.Common;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Persistence;

namespace Gandalf.FitPic.ViewModels
{
    public class FitPicAllowCameraPermissionsViewModel : BaseFitPicViewModel
    {
        private readonly ICrossPlatformPermissions _crossPlatformPermissions;
        private readonly IPersistenceManager _persistenceManager;
        private readonly IOpenUrlService _openUrlService;
        private readonly IAppStateManager _appStateManager;
        private readonly FenreVioPicHelperFunctions _fitPicHelperFunctions;

        /// <summary>
        /// Set once the grant event has been raised, so later app-state changes on this instance
        /// return early instead of raising it again.
        /// </summary>
        private bool _didRaiseFlowEvent;
        /// <summary>
        /// Backed by a user setting rather than a field, so the choice between the allow mode and
        /// the settings mode outlives this view model instance.
        /// </summary>
        private bool DidRequestCameraPermission
        {
            get => _persistenceManager.GetUserSettingAsBool("settings.camera.didshowcamerapermissionrationale");
            set => _persistenceManager.SetUserSetting("settings.camera.didshowcamerapermissionrationale", value);
        }

        public FitPicAllowCameraPermissionsViewModel(IMvxNavigationService navigationService,
            FenreVioPicManager fitPicManager,
            ICrossPlatformPermissions crossPlatformPermissions,
            IPersistenceManager persistenceManager,
            IOpenUrlService openUrlService,
            IAppStateManager appStateManager,
            FenreVioPicHelperFunctions fitPicHelperFunctions) :
            base(navigationService, fitPicManager)
        {
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _crossPlatformPermissions = crossPlatformPermissions ?? throw new ArgumentNullException(nameof(crossPlatformPermissions));
            _openUrlService = openUrlService ?? throw new ArgumentNullException(nameof(openUrlService));
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
            _fitPicHelperFunctions = fitPicHelperFunctions ?? throw new ArgumentNullException("FitPicHelperFunctions");
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            NavigationBarTitleLabel.Text = new StringsIds("CameraPermissionsNavigationBarTitle");
            ImagePath = "camera_permission";
            Title.Text = new StringsIds("CameraPermissionsTitle");
            SetDescriptionText();
            // Paired with Detach in WillUnload. Without the detach, the app state manager would
            // keep calling into this view model after the screen is gone.
            Attach();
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

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            // The incoming text is replaced, so callers cannot choose the label; it depends only
            // on the persisted flag.
            text = DidRequestCameraPermission
                ? new StringsIds("GCAppSettingsButton")
                : new StringsIds("GCLocationPermissionAllowButtonLabel");

            return base.CreatePrimaryButton(command, text);
        }

        protected override async Task DoPrimaryCommand()
        {
            if (DidRequestCameraPermission)
            {
                await _openUrlService.OpenSettingsUrl();
            }
            else
            {
                var cameraPermissionStatus = await _crossPlatformPermissions
                    .RequestPermissionAsync(GandalfPermissionEnums.Camera);


                // Written before the result is inspected, so after any answer the next press opens
                // the settings instead of asking again.
                DidRequestCameraPermission = true;

                // Only a denial refreshes the description and rebuilds the primary button, which
                // switches its label to the settings wording. On any other status the screen is
                // left as is; in this class the grant event is raised only from the app-state
                // handler.
                if (cameraPermissionStatus == PermissionStatus.Denied)
                {
                    SetDescriptionText();

                    PrimaryAction = CreatePrimaryButton(
                        new MvxAsyncCommand(DoPrimaryCommand)
                    );
                }
            }
        }

        private void SetDescriptionText()
        {
            Description.Text = DidRequestCameraPermission
                ? new StringsIds("CameraPermissionsGoToSettingsBody")
                : new StringsIds("CameraPermissionsAllowBody");
        }

        private async void AppStateManager_AppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            if (_didRaiseFlowEvent)
            {
                return;
            }

            // Re-checked on every app-state change because access can be granted outside the app,
            // in the system settings that the primary command opens.
            var isCameraAllowed = await _fitPicHelperFunctions
                .AreCameraPermissionsAllowed();

            if (isCameraAllowed)
            {
                _didRaiseFlowEvent = true;
                FitPicManager.FlowNavigationEvents.RaiseDidGrantCameraPermissions();
            }
        }
    }
}
