/*
 * Shows a live-assistance permission dialog and reports the user's choice as a startup-rule
 * result. Declining reports completion with false, sets the ask-permission setting to false,
 * refreshes the permission badge and raises OnCompletion with false. Allowing requests the VoIP
 * permissions and stores both onboarding flags; the permission callback later reports whether
 * access was granted.
 */
using System;
using Gandalf.Classes;
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.Managers.VoipManager;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels
{
    public class LiveAssistancePermissionViewModel : MvvmCross.ViewModels.MvxViewModel,
        IRuleShowDialog<bool>,
        IRuleCompletion<bool>
    {
        private readonly IAppInfo _appInfo;
        private readonly Persistence.IPersistenceManager _persistenceManager;

        private readonly ICrossPlatformPermissions _crossPlatformPermissions;
        private readonly IVoipPermissionsBadgeManager _permissionsBadgeManager;
        private readonly IViewModelEvents _viewModelEvents;

        public LiveAssistancePermissionViewModel(IAppInfo appInfo,
            Persistence.IPersistenceManager persistenceManager,
            ICrossPlatformPermissions crossPlatformPermissions,
            IVoipPermissionsBadgeManager permissionsBadgeManager,
            IViewModelEvents viewModelEvents)
        {
            _appInfo = appInfo ?? throw new ArgumentNullException(nameof(appInfo));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _crossPlatformPermissions = crossPlatformPermissions ?? throw new ArgumentNullException(nameof(crossPlatformPermissions));
            _permissionsBadgeManager = permissionsBadgeManager ?? throw new ArgumentNullException(nameof(permissionsBadgeManager));
            _viewModelEvents = viewModelEvents ?? throw new ArgumentNullException(nameof(viewModelEvents));
        }

        /// <summary>
        /// The dialog body is the localized text with "${appName}" replaced by the app's name, then
        /// two line breaks, then the localized title text.
        /// </summary>
        public void Execute()
        {
            var cancelButtonViewModel = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ROSNewRsrLabelBeforeWeBeginLabelNo"), new MvxCommand(() =>
           {
               _viewModelEvents.RaiseViewModelCompletedWithResult(this, false);
               _persistenceManager.SetUserSetting("settings.onboarding.AskPermissionAllowed", false);

               _permissionsBadgeManager.Update();
               OnCompletion?.Invoke(this, false);
           }), true);

            // Allow only starts the permission request; completion comes from
            // HandleCrossPlatformVoipPermissionsCallbackDelegate, and both onboarding settings are
            // written after the request call.
            var allowButtonViewModel = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ROSNewRsrLabelBeforeWeBeginLabelYes"), new MvxCommand(() =>
            {
                _crossPlatformPermissions.RequestPermissionsMandatoryForVoip(true, HandleCrossPlatformVoipPermissionsCallbackDelegate);
                _persistenceManager.SetUserSetting("settings.onboarding.AskPermissionAllowed", false);
                _persistenceManager.SetUserSetting("settings.onboarding.NativePermissionDialogAllowed", true);
            }), true);

            DialogViewModel.ShowDialog(
                new StringsIds("MyCyvezoAssistMenuTitleLiveAssistance"),
                new StringsIds("LiveAssistancePermissionsBody").Replace("${appName}", _appInfo.AppName) + Environment.NewLine + Environment.NewLine + new StringsIds("LiveAssistancePermissionsTitle"),
                new[] { cancelButtonViewModel, allowButtonViewModel },
                float.NaN,
                DialogPlacement.NotSet,
                null,
                false,
                null,
                true,
                GNOrientation.Horizontal,
                UITestIDs.DialogBoxDemoModePricePoint,
                new IconViewModel() 
                { 
                    IconName = "live_assistance", 
                    NormalColor = SharedThemeManager.LightTheme.Element
                },
                true,
                false);

        }

        /// <summary>
        /// Raised with false when the user declines, and with true once the permission callback
        /// runs, whatever the status; the granted result itself goes only to
        /// RaiseViewModelCompletedWithResult.
        /// </summary>
        public event EventHandler<bool> OnCompletion;

        /// <summary>
        /// A Granted status maps to a true completion result; any other status maps to false.
        /// </summary>
        private void HandleCrossPlatformVoipPermissionsCallbackDelegate(Microsoft.Maui.ApplicationModel.PermissionStatus permissionStatus)
        {
            _viewModelEvents.RaiseViewModelCompletedWithResult(this, (permissionStatus == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted));
            _permissionsBadgeManager.Update();
            OnCompletion?.Invoke(this, true);
        }
    }
}
