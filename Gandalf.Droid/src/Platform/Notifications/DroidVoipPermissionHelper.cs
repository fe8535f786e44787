/*
 * Collects the onboarding flags and runtime permission checks that the live-assistance call
 * feature depends on. Two flags are user settings, read and written through a persistence manager
 * that is resolved from MvvmCross when the class is first used, so the container must be ready by
 * then. Every permission property calls CheckSelfPermission on each read. The derived properties
 * combine these checks to tell a permission that is simply missing from one the user denied after
 * the system dialog was shown.
 */
using Android.Content;
using AndroidX.Core.App;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using CyveZo.App.Common.Logging;
using Microsoft.Maui.Devices;
using CyveZo.App.Model.Managers;

namespace Gandalf.Droid.Platform.Notifications
{
    public class DroidVoipPermissionHelper
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<DroidVoipPermissionHelper>();
        static readonly global::Persistence.IPersistenceManager _persistenceManager = Mvx.IoCProvider.Resolve<global::Persistence.IPersistenceManager>();
        /// <summary>
        /// Defaults to false when the setting was never stored, and it gates
        /// OneOrMorePermissionsWasActivilyDeniedByUser.
        /// </summary>
        public static bool IsUserPresentedWithNativePermissionDialog { get => _persistenceManager.GetUserSettingAsBool("settings.onboarding.NativePermissionDialogAllowed", false); set => _persistenceManager.SetUserSetting("settings.onboarding.NativePermissionDialogAllowed", value); }
        /// <summary>
        /// Defaults to true when the setting was never stored.
        /// </summary>
        public static bool CanShowLiveAssistancePermissionDialog { get => _persistenceManager.GetUserSettingAsBool("settings.onboarding.AskPermissionAllowed", true); set => _persistenceManager.SetUserSetting("settings.onboarding.AskPermissionAllowed", value); }
        /// <summary>
        /// The two call-management permissions only count as missing on Android 8 or later; below
        /// that, they always read false.
        /// </summary>
        public static bool ManageOwnCallsPermissionIsMissing => H.Mobile.Platform.IsAndroid_8_OrAbove && Android.App.Application.Context.CheckSelfPermission("android.permission.MANAGE_OWN_CALLS") != Android.Content.PM.Permission.Granted;
        public static bool AnswerPhoneCallsPermissionIsMissing => H.Mobile.Platform.IsAndroid_8_OrAbove && Android.App.Application.Context.CheckSelfPermission("android.permission.ANSWER_PHONE_CALLS") != Android.Content.PM.Permission.Granted;
        public static bool RecordAudioPermissionIsMissing => Android.App.Application.Context.CheckSelfPermission("android.permission.RECORD_AUDIO") != Android.Content.PM.Permission.Granted;
        public static bool CameraPermissionIsMissing => Android.App.Application.Context.CheckSelfPermission("android.permission.CAMERA") != Android.Content.PM.Permission.Granted;
        /// <summary>
        /// True if any of the four checks fails; the checks are evaluated left to right and stop at
        /// the first true.
        /// </summary>
        public static bool OneOrMorePermissionsAreMissing => ManageOwnCallsPermissionIsMissing || AnswerPhoneCallsPermissionIsMissing || RecordAudioPermissionIsMissing || CameraPermissionIsMissing;
        /// <summary>
        /// Missing permissions only count as denied once the dialog flag is set. For example, a
        /// missing camera permission with the flag false gives false here.
        /// </summary>
        public static bool OneOrMorePermissionsWasActivilyDeniedByUser => OneOrMorePermissionsAreMissing && IsUserPresentedWithNativePermissionDialog;

        /// <summary>
        /// Writes each flag and check to the trace log, re-reading every value, so the output
        /// reflects the state at call time.
        /// </summary>
        public static void LogPermissionValues()
        {
            logger.Trace($"{nameof(IsUserPresentedWithNativePermissionDialog)}: {IsUserPresentedWithNativePermissionDialog}");
            logger.Trace($"{nameof(CanShowLiveAssistancePermissionDialog)}: {CanShowLiveAssistancePermissionDialog}");
            logger.Trace($"IsAndroid8OrLater: {H.Mobile.Platform.IsAndroid_8_OrAbove}");
            logger.Trace($"{nameof(ManageOwnCallsPermissionIsMissing)}: {ManageOwnCallsPermissionIsMissing}");
            logger.Trace($"{nameof(AnswerPhoneCallsPermissionIsMissing)}: {AnswerPhoneCallsPermissionIsMissing}");
            logger.Trace($"{nameof(RecordAudioPermissionIsMissing)}: {RecordAudioPermissionIsMissing}");
            logger.Trace($"{nameof(CameraPermissionIsMissing)}: {CameraPermissionIsMissing}");
            logger.Trace($"{nameof(OneOrMorePermissionsAreMissing)}: {OneOrMorePermissionsAreMissing}");
            logger.Trace($"{nameof(OneOrMorePermissionsWasActivilyDeniedByUser)}: {OneOrMorePermissionsWasActivilyDeniedByUser}");
        }
    }
}
