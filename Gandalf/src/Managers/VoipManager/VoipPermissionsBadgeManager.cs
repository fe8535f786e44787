/*
 * Decides whether a permissions badge shows and stores that as a count of 1 or 0 under
 * "PermissionsCountKey". It subscribes to app state changes on construction. Each time the app
 * gains focus, it re-evaluates when the brand enables tele-audiology and either the feature is
 * active outside demo mode or a test setting is on. Update can also be called directly, and it
 * waits synchronously on each permission check.
 */
using System;
using CyveZo.App.Model;
using static Gandalf.Brands.CommonCheckerJSON;
using CyveZo.App.Model.Managers;
using Microsoft.Maui.ApplicationModel;
using H.Mobile;
using CyveZo.App.Cloud;
using Gandalf.Classes;

namespace Gandalf.Managers.VoipManager
{
    public class VoipPermissionsBadgeManager : IVoipPermissionsBadgeManager
    {
        private readonly ICrossPlatformPermissions _crossPlatformPermissions;
        private readonly IBadgeManager _badgeManager;
        private readonly ICloudManager _cloudManager;
        private readonly Persistence.IPersistenceManager _persistenceManager;
        private readonly IAppStateManager _appStateManager;
        private readonly IDroidVoipCallingPrepManager _droidVoipCallingPrepManager;

        public VoipPermissionsBadgeManager(ICrossPlatformPermissions crossPlatformPermissions, IBadgeManager badgeManager, ICloudManager cloudManager, Persistence.IPersistenceManager persistenceManager, IAppStateManager appStateManager, IDroidVoipCallingPrepManager droidVoipCallingPrepManager = null)
        {
            _cloudManager = cloudManager;
            _crossPlatformPermissions = crossPlatformPermissions ?? throw new ArgumentNullException(nameof(crossPlatformPermissions));
            _badgeManager = badgeManager ?? throw new ArgumentNullException(nameof(badgeManager));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
            _droidVoipCallingPrepManager = droidVoipCallingPrepManager ;

            // Detached only in the finalizer below.
            _appStateManager.AppStateChanged += AppStateChanged;
        }

        ~VoipPermissionsBadgeManager()
        {
            _appStateManager.AppStateChanged -= AppStateChanged;
        }

        public void Update()
        {
            var cameraPermissionStatus = _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.Camera).Result;
            var microphonePermissionStatus = _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.Microphone).Result;

            // Checked only on Android and only when a prep manager was supplied. A Denied result
            // for this permission forces the badge by itself.
            var answerPhoneCallSdk31AndAbovePermissionStatus = false;
            if (H.Mobile.Platform.IsAndroid && _droidVoipCallingPrepManager != null)
                if (_crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.AnswerPhoneCallSdk31AndAbove).Result == PermissionStatus.Denied)
                    answerPhoneCallSdk31AndAbovePermissionStatus = true;

            bool showBadge;

            // When the feature is enabled for this registration, or the user has already opened
            // the checklist view, only an undetermined camera or microphone status counts; before
            // that, Denied counts as well. Example: camera Denied, microphone Granted, feature not
            // enabled and checklist not yet opened gives a badge of 1. After the checklist is
            // opened it becomes 0.
            if (_cloudManager.Register.IsTeleAudiologyEnabled)
            {
                showBadge = cameraPermissionStatus == PermissionStatus.Unknown ||
                            microphonePermissionStatus == PermissionStatus.Unknown ||
                            answerPhoneCallSdk31AndAbovePermissionStatus;
            }
            else
            {
                if (_persistenceManager.GetUserSettingAsBool("settings.voip.HasUserEnteredCheckListView"))
                {
                    showBadge = cameraPermissionStatus == PermissionStatus.Unknown ||
                                microphonePermissionStatus == PermissionStatus.Unknown ||
                                answerPhoneCallSdk31AndAbovePermissionStatus;
                }
                else
                {
                    showBadge = cameraPermissionStatus == PermissionStatus.Unknown ||
                                microphonePermissionStatus == PermissionStatus.Unknown ||
                                cameraPermissionStatus == PermissionStatus.Denied ||
                                microphonePermissionStatus == PermissionStatus.Denied ||
                                answerPhoneCallSdk31AndAbovePermissionStatus;
                }
            }

            // Saved straight after being set, so the count is persisted on every update.
            _badgeManager.SetCount(showBadge ? 1 : 0, "PermissionsCountKey");
            _badgeManager.Save();
        }

        /// <summary>
        /// Reacts only to a focus change that ends with the app focused; losing focus does nothing.
        /// </summary>
        private void AppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            if (e.IsAppFocusedChanged)
            {
                if (e.New.IsAppFocused)
                {
                    UpdatePermission();
                }
            }
        }

        private void UpdatePermission()
        {
            if (!CommonBrandData.TeleAudiologyEnabled)
            {
                return;
            }

            // Active means enabled for this registration and not in demo mode. The test setting
            // lets the update run even when inactive.
            var active = _cloudManager.Register.IsTeleAudiologyEnabled && !DemoModeHelper.IsInDemoMode;

            if (active || _persistenceManager.GetUserSettingAsBool("testSettings.la.testModeVisible"))
            {
                Update();
            }
        }
    }
}
