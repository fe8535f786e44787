/*
 * Shared Android flow for one location permission, chosen by the type parameter. Subclasses supply
 * the texts, the key under which a past denial is stored and the action to take once the
 * permission is granted. The primary button asks the platform for the permission. Once a denial
 * has been recorded, it opens location settings instead, because the system dialog would no longer
 * appear. Each time the view appears, the status is checked again, so a permission granted
 * meanwhile in settings continues the flow.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Common.Logging;

namespace Gandalf.ViewModels.Permissions.DroidSpecific
{
    public abstract class DroidLocationPermissionFlowViewModel<TLocationPermission> : BaseStandardViewModel<string>
        where TLocationPermission : Microsoft.Maui.ApplicationModel.Permissions.BasePermission, new()
    {
        protected abstract ILogger Logger { get; }

        private readonly IPermissionManager _permissionManager;
        private readonly Persistence.IPersistenceManager _persistenceManager;

        protected abstract StringsIds GetNavigationBarTitleLabelText();
        protected abstract StringsIds GetTitleText();
        protected abstract StringsIds GetDescriptionText();
        protected abstract StringsIds GetPrimaryButtonText();
        protected abstract string GetHasPermissionDeniedInPastPersistanceKey();
        protected abstract Task OnPermissionGrantedSuccessfully();

        public DroidLocationPermissionFlowViewModel(IMvxNavigationService navigationService, IPermissionManager permissionManager, Persistence.IPersistenceManager persistenceManager) : base(navigationService)
        {
            _permissionManager = permissionManager;
            _persistenceManager = persistenceManager;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "location";
            SecondaryActionVisible = false;
            NavigationBarTitleLabel.Text = GetNavigationBarTitleLabelText();
            Title.Text = GetTitleText();
            Description.Text = GetDescriptionText();
        }

        /// <summary>
        /// The caller's text is replaced by the subclass's GetPrimaryButtonText.
        /// </summary>
        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text)
        {
            return base.CreatePrimaryButton(command, GetPrimaryButtonText());
        }

        /// <summary>
        /// Runs on every appearance, including a return from settings, so
        /// OnPermissionGrantedSuccessfully can run each time the page reappears while the
        /// permission is granted.
        /// </summary>
        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            // In case we have "_hasDeniedPermissionInPast" but in the meantime the permission has been granted on app settings
            if (await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<TLocationPermission>() == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
            {
                await OnPermissionGrantedSuccessfully();
            }
        }

        protected override async Task DoPrimaryCommand()
        {
            Logger.Debug("DroidLocationPermissionFlowViewModel, TLocationPermission");

            var hasDeniedPermissionInPastPersistenceKey = GetHasPermissionDeniedInPastPersistanceKey();

            // Defaults to false, so the first tap always shows the system dialog.
            var hasDeniedPermissionInPast = _persistenceManager.GetUserSettingAsBool(hasDeniedPermissionInPastPersistenceKey, false);

            if (hasDeniedPermissionInPast)
            {
                // Can't request permission, native dialog won't show
                // Instead let's redirect to location settings
                _permissionManager.RequestLocationTurnOn();

                return;
            }

            var status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<TLocationPermission>();

            if (status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
            {
                await OnPermissionGrantedSuccessfully();
                return;
            }

            // hasDeniedPermissionInPast is always false at this point, because the true case
            // returned earlier. Example: on the first tap the status is Denied, so true is stored;
            // on the second tap the stored value is read as true and RequestLocationTurnOn is
            // called without asking again.
            if (status == Microsoft.Maui.ApplicationModel.PermissionStatus.Denied && !hasDeniedPermissionInPast)
            {
                // We haven't asked for this yet
                // Mark as denied to now react different next time
                _persistenceManager.SetUserSetting(hasDeniedPermissionInPastPersistenceKey, true);
                Logger.Debug("DroidLocationPermissionFlowViewModel, permission request has been just denied.");
                return;
            }

            // At this point the status is neither Granted nor Denied, so only Limited or
            // Restricted go on to open settings. Any other status returns without action.
            if (status != Microsoft.Maui.ApplicationModel.PermissionStatus.Limited
                && status != Microsoft.Maui.ApplicationModel.PermissionStatus.Restricted
                && status != Microsoft.Maui.ApplicationModel.PermissionStatus.Denied)
            {
                return;
            }

            Logger.Debug("DroidLocationPermissionFlowViewModel, redirecting user to settings as shouldShowRationale returned true.");
            _permissionManager.RequestLocationTurnOn();
        }

        protected override Task DoRightNavigationBarCommand()
        {
            // Closes without calling OnPermissionGrantedSuccessfully, so no later step of the flow
            // runs.
            return NavigationService.Close(this);
        }
    }
}
