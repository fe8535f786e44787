/*
 * Routes incoming push payloads. A payload that parses as a valid ROS notification is shown as a
 * system notification when the app is inactive, or handed to RosNotificationHelper when it is
 * active. Any other payload is treated as a VoIP message. A start-call message is checked for
 * missing fields and rejection reasons, then either reported to Android Telecom as an incoming
 * call or, without VoIP permission, parked in _voipCallInfo while a permission notification is
 * shown and view-model completion is awaited. Reported calls get a 60-second answer window, and
 * cloud reports are preceded by EnsureCloudStateIsValid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Telecom;
using AndroidX.Core.App;
using Gandalf;
using Gandalf.Classes;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Platform.VoIP;
using Gandalf.Extensions;
using Gandalf.ROS;
using Gandalf.ViewModels;
using Gandalf.ViewModels.OpenTok;
using H.Mobile;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using static CyveZo.App.Model.HearingInstrumentCheckerJSON;
using CyveZo.App.Model.Managers;
using CyveZo.XPlatform.CloudCommonData;
using DateTime = System.DateTime;
using PermissionStatus = Microsoft.Maui.ApplicationModel.PermissionStatus;
using IPersistenceManager = Persistence.IPersistenceManager;
using Debugger = System.Diagnostics.Debugger;
using ILogger = CyveZo.App.Common.Logging.ILogger;
using Gandalf.Managers.VoipManager;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking;
using CyveZo.App.Cloud;
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.Managers;
using Microsoft.Extensions.Logging;

namespace Gandalf.Droid.Platform.Notifications
{
    public class PushNotificationHandler : IPushNotificationHandler, IApplicationStateReporter
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<PushNotificationHandler>();
        /// <summary>
        /// These static fields are resolved from the MvvmCross container when the type is first
        /// used, so every service must already be registered by then or the type initializer
        /// throws.
        /// </summary>
        private static readonly IPersistenceManager PersistenceManager = Mvx.IoCProvider.Resolve<IPersistenceManager>();
        private static readonly IMvxNavigationService NavigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        private static readonly ICrossPlatformPermissions CrossPlatformPermissions = Mvx.IoCProvider.Resolve<ICrossPlatformPermissions>();
        private static readonly IAppStateManager AppStateManager = Mvx.IoCProvider.Resolve<IAppStateManager>();
        private static readonly IVoipCloudWrapper VoipCloudWrapper = Mvx.IoCProvider.Resolve<IVoipCloudWrapper>();
        private static readonly IVoipManager VoipManager = Mvx.IoCProvider.Resolve<IVoipManager>();
        private static readonly ITracker Tracker = Mvx.IoCProvider.Resolve<ITracker>();
        /// <summary>
        /// Holds the call waiting on the permission prompt. It is set only in
        /// HandleStartCallNotification's no-permission branch and read by
        /// OnViewModelCompleteWithResult, so a second start-call that arrives before the prompt
        /// completes overwrites it.
        /// </summary>
        private VoipCallInfo? _voipCallInfo = null;
        /// <summary>
        /// The value equals the name and is put in as both extra key and value, so
        /// HandleLocalNotifications can recognise the intent by comparing the two.
        /// </summary>
        private const string RunLiveAssistancePermissionRuleIntentExtra = nameof(RunLiveAssistancePermissionRuleIntentExtra);
        /// <summary>
        /// A fixed id, so posting again replaces the earlier permission notification and
        /// RemoveMissingVoipPermissionsNotification cancels the same one.
        /// </summary>
        private const int LiveAssistanceMissingPermissionNotificationId = 121;

        public bool IsApplicationActive => AppStateManager.IsAppActive;

        private readonly IViewModelEvents _viewModelEvents = Mvx.IoCProvider.Resolve<IViewModelEvents>();

        public async Task HandleMessage(IDictionary<string, string> message)
        {
            try
            {
                foreach (var (key, _) in message)
                {
                    // Only keys are logged, never the payload values.
                    Logger.Debug($"{nameof(HandleMessage)} : {key}");
                }

                var notificationInfo = AndroidRosRemoteNotificationInfo.Parse(message);

                // A payload that is not a valid ROS notification falls through to the VoIP parser,
                // so the two formats share one entry point.
                if (!notificationInfo.IsValid)
                {
                    await HandleVoipNotification(message);
                    return;
                }

                if (!IsApplicationActive)
                {
                    ShowNotification(notificationInfo);
                }
                else
                {
                    // In this branch the passed IsApplicationActive is always true.
                    RosNotificationHelper.HandleNotification(this, notificationInfo, null, IsApplicationActive);
                }
            }
            catch (Exception e)
            {
                // Every failure is logged and swallowed, so the caller never sees an exception.
                Logger.Error(e, nameof(HandleMessage));
            }
        }

        /// <summary>
        /// Reacts only to LiveAssistancePermissionViewModel completions. A true result closes
        /// live-assistance UI and reports the parked call to the OS, while false tracks and reports
        /// a NO_PERMISSON rejection to the cloud.
        /// </summary>
        private async void OnViewModelCompleteWithResult(object? sender, bool result)
        {
            if (sender is not LiveAssistancePermissionViewModel)
            {
                return;
            }

            Logger.Info($"{nameof(OnViewModelCompleteWithResult)} : {nameof(result)}={result}");
            // Unsubscribing before the first await makes the parked call handled once, even if
            // another completion event fires during the awaits below.
            _viewModelEvents.ViewModelCompletedWithResult -= OnViewModelCompleteWithResult;

            if (result)
            {
                // The UI close is not awaited here, whereas HandleStartCallNotification awaits it
                // before reporting the call.
                CloseAllLiveAssistanceUI().FireAndForgetSafeAsync();
                await ReportIncomingCallToOS(_voipCallInfo);
            }
            else
            {
                TrackRejectedCall(TAAppRejectedReasonCode.NO_PERMISSON);
                // The cloud registration is checked before the rejection report so the report has
                // registration info to go with.
                await EnsureCloudStateIsValid();
                await VoipCloudWrapper.ReportCallRejectedAsync(_voipCallInfo, TAAppRejectedReasonCode.NO_PERMISSON);
            }
        }

        /// <summary>
        /// Tapping this notification opens MainActivity carrying
        /// RunLiveAssistancePermissionRuleIntentExtra, which HandleLocalNotifications routes to
        /// LiveAssistancePermissionRule.
        /// </summary>
        private void ShowMissingVoipPermissionsNotification()
        {
            Logger.Info($"{nameof(ShowMissingVoipPermissionsNotification)}");
            var notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;

            if (notificationManager != null)
            {
                // The VoIP channel is created before posting, because the builder below targets
                // "voipGNChannel".
                NotificationChannelHelper.CreateVoipChannel(notificationManager);

                // ClearTop together with SingleTop lets an existing MainActivity at the top
                // receive the intent instead of a new instance being stacked.
                var notificationIntent = new Intent(Application.Context, Java.Lang.Class.FromType(typeof(MainActivity)))
                    .SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop)
                    .PutExtra(RunLiveAssistancePermissionRuleIntentExtra, RunLiveAssistancePermissionRuleIntentExtra);

                // Request code 0 with UpdateCurrent reuses any matching pending intent and
                // replaces its extras. Immutable stops the receiver from changing it.
                var contentIntent = PendingIntent.GetActivity(Application.Context, 0, notificationIntent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

                var notification = new NotificationCompat.Builder(Application.Context, "voipGNChannel")
                    .SetContentTitle(new StringsIds(nameof(Resources.Strings.AssistLiveCallNotificationTitle)).Text)
                    .SetContentText(new StringsIds(nameof(Resources.Strings.AssistLiveCallNotificationGrantPermission)).Text)
                    .SetAutoCancel(true)
                    .SetCategory(NotificationCompat.CategoryCall)
                    .SetColor(SharedThemeManager.DarkTheme.Brand.ToDroidColor().ToArgb())
                    .SetSmallIcon(Resource.Drawable.ic_notification);

                // On Android 14 and above the notification opens only when tapped; below that it
                // is posted with a high-priority full-screen intent.
                if (H.Mobile.Platform.IsAndroid_14_OrAbove)
                {
                    notification = notification.SetContentIntent(contentIntent);
                }
                else
                {
                    notification = notification.SetFullScreenIntent(contentIntent, true);
                }

                notificationManager.Notify(LiveAssistanceMissingPermissionNotificationId, notification.Build());
            }
            else
            {
                Logger.Error($"{nameof(ShowMissingVoipPermissionsNotification)} : {nameof(Context.NotificationService)} is not available.");
            }
        }

        /// <summary>
        /// Cancels through the shared id, so it also works when no such notification is showing.
        /// </summary>
        private void RemoveMissingVoipPermissionsNotification()
        {
            Logger.Info($"{nameof(RemoveMissingVoipPermissionsNotification)}");
            NotificationChannelHelper.CancelNotification(LiveAssistanceMissingPermissionNotificationId);
        }

        /// <summary>
        /// Builds the ROS notification with the app name as title and the message as text. The
        /// MainActivity intent carries the message, the type string and the rsr id.
        /// </summary>
        private void ShowNotification(AndroidRosRemoteNotificationInfo notificationInfo)
        {
            var color = SharedThemeManager.DarkTheme.Brand.ToDroidColor();

            var builder = new NotificationCompat.Builder(Application.Context, "defaultGNChannel")
                .SetContentTitle($"{Application.Context.Resources.GetString(Resource.String.app_name)}")
                .SetContentText(notificationInfo.Message)
                .SetAutoCancel(true)
                .SetColor(color.ToArgb())
                .SetSmallIcon(Resource.Drawable.ic_notification);

            // Custom sound is added only when the config string is exactly "1".
            if (Resources.CommonConfig.SoundsEnabled == "1")
            {
                // Points at the raw resource named notification inside this app's package.
                var soundUri = Android.Net.Uri.Parse("android.resource://" + Application.Context.PackageName + "/raw/notification");
                builder.SetSound(soundUri);
            }

            var intent = new Intent(Application.Context, typeof(MainActivity))
                .PutExtra("message", notificationInfo.Message)
                .PutExtra(RosRemoteNotificationInfo.messageKeyType, notificationInfo.NotificationType.ToString())
                .PutExtra("gn-rsr-id", notificationInfo.RsrId);

            // The rate-type notifications open the app with the Now action and get a Rate button.
            switch (notificationInfo.NotificationType)
            {
                case RosRemoteNotificationType.RFTRatingFinal:
                case RosRemoteNotificationType.RFTRating:
                case RosRemoteNotificationType.RFTRatingReminder:
                    {
                        intent.SetAction(RosRemoteActionType.Now.ToString());

                        // CancelCurrent drops any earlier pending intent with request code 0, so
                        // the new extras and action are the ones delivered.
                        var contentIntent = PendingIntent.GetActivity(Application.Context, 0, intent, PendingIntentFlags.CancelCurrent | PendingIntentFlags.Immutable);
                        builder.SetContentIntent(contentIntent);

                        // The Rate button reuses the tap intent, so both open the app with the Now
                        // action.
                        builder.AddAction(0, Resources.Strings.FPRNotificationButtonLabelRate, contentIntent);

                        // This depends on the enum's declared order. Only types numbered below
                        // RFTRatingFinal get the Later button, so the final rating itself never does.
                        if (notificationInfo.NotificationType < RosRemoteNotificationType.RFTRatingFinal)
                        {
                            var laterReceiverIntent = new Intent(Application.Context, typeof(NotificationRateLaterReceiver));
                            // OneShot lets the Later broadcast fire at most once.
                            var laterIntent = PendingIntent.GetBroadcast(Application.Context, 0, laterReceiverIntent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);
                            builder.AddAction(0, Resources.Strings.FPRNotificationButtonLabelLater, laterIntent);
                        }

                        break;
                    }
                default:
                    {
                        // Other types clear activities above an existing MainActivity rather than
                        // stacking on top of them.
                        intent.AddFlags(ActivityFlags.ClearTop);

                        var contentIntent = PendingIntent.GetActivity(Application.Context, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
                        builder.SetContentIntent(contentIntent);

                        break;
                    }
            }

            var notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;

            if (notificationManager != null)
            {
                NotificationChannelHelper.CreateGnChannel(notificationManager, Application.Context);
                // All ROS notifications share notification_id, so a newer one replaces the one
                // still showing.
                notificationManager.Notify(Resource.Id.notification_id, builder.Build());
            }
            else
            {
                Logger.Error($"{nameof(ShowNotification)} : {nameof(Context.NotificationService)} is not available.");
            }
        }

        /// <summary>
        /// Parses the VoIP payload and dispatches start and cancel messages. A null or invalid
        /// parse is logged and dropped, and any other type matches no case and does nothing.
        /// </summary>
        private async Task HandleVoipNotification(IDictionary<string, string> data)
        {
            Logger.Trace($"{nameof(HandleVoipNotification)}");

            try
            {
                var androidVoipNotificationInfo = AndroidVoipNotificationInfo.Parse(data);

                if (androidVoipNotificationInfo is null || !androidVoipNotificationInfo.IsValid)
                {
                    Logger.Error($"{nameof(HandleVoipNotification)} : Notification is ignored due to invalid payload");
                    return;
                }

                Logger.Info($"{nameof(HandleVoipNotification)} : Voip notification type: {androidVoipNotificationInfo}");

                switch (androidVoipNotificationInfo.NotificationType)
                {
                    case AndroidVoipNotificationInfo.AndroidVoipNotificationType.StartCall:
                        await HandleStartCallNotification(androidVoipNotificationInfo);
                        break;

                    case AndroidVoipNotificationInfo.AndroidVoipNotificationType.CancelCall:
                        // The copy is needed because IDictionary does not implement
                        // IReadOnlyDictionary, which HandleCancelCallNotification expects.
                        HandleCancelCallNotification(new Dictionary<string, string>(data));
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, nameof(HandleVoipNotification));
            }
        }

        private async Task HandleStartCallNotification(AndroidVoipNotificationInfo voipNotificationInfo)
        {
            Logger.Info($"{nameof(HandleStartCallNotification)}");

            // A null or empty value in any of the five fields drops the call. The tracker flags
            // only null, so a field received as "" is reported as present.
            if (string.IsNullOrEmpty(voipNotificationInfo.SessionId) ||
                string.IsNullOrEmpty(voipNotificationInfo.TokenId) ||
                string.IsNullOrEmpty(voipNotificationInfo.HasVideoObj) ||
                string.IsNullOrEmpty(voipNotificationInfo.CallerName) ||
                string.IsNullOrEmpty(voipNotificationInfo.ApiKey)
               )
            {
                Tracker.GetEvent<ILiveAssistanceEvent>().InvalidNotificationReceived(
                    voipNotificationInfo.SessionId == null,
                    voipNotificationInfo.TokenId == null,
                    voipNotificationInfo.HasVideoObj == null,
                    voipNotificationInfo.CallerName == null,
                    voipNotificationInfo.ApiKey == null);
                Logger.Error($"{nameof(HandleStartCallNotification)} : Notification is ignored due to invalid payload");
                return;
            }

            var androidVoipInfo = new VoipPayload()
            {
                ApiKey = voipNotificationInfo.ApiKey,
                SessionId = voipNotificationInfo.SessionId,
                TokenId = voipNotificationInfo.TokenId,
                HasVideo = (voipNotificationInfo.HasVideoObj == "1"),
                CallerName = voipNotificationInfo.CallerName,
                SuspendRendezvousService = voipNotificationInfo.SuspendRendezvousService
            };

            var callInfo = new VoipCallInfo()
            {
                CallID = Guid.NewGuid(),
                Payload = androidVoipInfo
            };

            // Rejection checks run before the permission check, so a denied, busy or demo-mode
            // state is reported to the cloud without prompting the user.
            if (await CheckAndReportRejectedReason(callInfo))
            {
                return;
            }
            else if (await CrossPlatformPermissions.VoipPermissionStatusAsync() == PermissionStatus.Granted)
            {
                await CloseAllLiveAssistanceUI();
                await ReportIncomingCallToOS(callInfo);
            }
            else
            {
                _voipCallInfo = callInfo;
                // The subscription is removed again in OnViewModelCompleteWithResult on the first
                // permission view-model completion.
                _viewModelEvents.ViewModelCompletedWithResult += OnViewModelCompleteWithResult;
                ShowMissingVoipPermissionsNotification();
            }
        }

        /// <summary>
        /// Does nothing unless VoipManager is bound. First it closes the view models of the
        /// fragments in a top LiveSupportActivity. Then, up to 10 passes, it finishes the top
        /// LiveSupportActivity and waits for the top activity to change.
        /// </summary>
        private async Task CloseAllLiveAssistanceUI()
        {
            if (!VoipManager.IsBound)
            {
                return;
            }

            try
            {
                var activityToFindLiveSupportActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>()?.Activity;
                var fragments = activityToFindLiveSupportActivity?.FragmentManager?.Fragments;

                if (activityToFindLiveSupportActivity is LiveSupportActivity && fragments != null)
                {
                    foreach (var item in fragments)
                    {
                        if (item is IMvxFragmentView mvxFragmentView)
                        {
                            // SessionEndedViewModel is closed through its own OnClose; other
                            // fragment view models are closed through the navigation service.
                            if (mvxFragmentView is SessionEndedViewModel sessionEndedViewModel)
                            {
                                sessionEndedViewModel.OnClose();
                            }
                            else
                            {
                                await NavigationService.Close(mvxFragmentView.ViewModel);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occured while trying to close fragments in LiveSupportActivity");
            }

            try
            {
                for (int outerRetryCount = 0; outerRetryCount < 10; outerRetryCount++)
                {
                    var topActivityToFindLiveSupportActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
                    var activityToFindLiveSupportActivity = topActivityToFindLiveSupportActivity?.Activity;
                    Activity? lastClosedActivity = null;

                    if (activityToFindLiveSupportActivity is LiveSupportActivity liveSupportActivity)
                    {
                        var viewModel = liveSupportActivity.ViewModel;

                        if (viewModel != null)
                        {
                            // The body ends in break, so this loop runs exactly once per outer
                            // pass.
                            for (int retryCount = 0; retryCount < 10; retryCount++)
                            {
                                topActivityToFindLiveSupportActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
                                activityToFindLiveSupportActivity = topActivityToFindLiveSupportActivity?.Activity;
                                // Remembers which activity is being finished, so the wait loop
                                // below can see when the top activity changes.
                                lastClosedActivity = activityToFindLiveSupportActivity;

                                liveSupportActivity.CallEndCallOnDestroy = false;
                                viewModel.LiveSupportVMClose(false);
                                viewModel.CloseViewCommand.Execute();
                                liveSupportActivity.Finish();
                                break;
                            }
                        }
                    }

                    // Polls the current top activity every 100 ms while it is still the finished
                    // one, for at most 100 tries, about 10 seconds. When nothing was finished and
                    // the top activity is null, null equals null, so the wait also runs its full
                    // length.
                    for (int retryCount = 0; lastClosedActivity == topActivityToFindLiveSupportActivity?.Activity; retryCount++)
                    {
                        if (retryCount >= 100)
                        {
                            break;
                        }

                        await Task.Delay(100);
                    }

                    lastClosedActivity = null;

                    // This tests the activity captured before the wait. If a LiveSupportActivity
                    // with a view model was just closed, another pass checks whether one is still
                    // on top, at most 10 passes in all.
                    if (activityToFindLiveSupportActivity is LiveSupportActivity liveSupportActivityAgain)
                    {
                        var viewModelAgain = liveSupportActivityAgain.ViewModel;

                        if (viewModelAgain != null)
                        {
                            continue;
                        }
                    }

                    break;
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged at Info level and do not stop the incoming call from
                // being reported.
                Logger.Info(ex, "Exception occured while trying to close LiveSupportActivity");
            }
        }

        /// <summary>
        /// Always removes the missing-permission notification first. A missing "sessionid" or
        /// "reason" key leaves that value null, and the call is ended only when VoipManager says it
        /// is in a call for that session.
        /// </summary>
        private void HandleCancelCallNotification(IReadOnlyDictionary<string, string> apsDict)
        {
            Logger.Info($"{nameof(HandleCancelCallNotification)} : {nameof(apsDict)}={apsDict}");

            RemoveMissingVoipPermissionsNotification();

            apsDict.TryGetValue("sessionid", out var sessionId);
            apsDict.TryGetValue("reason", out var reason);

            if (VoipManager != null && VoipManager.IsInCall(sessionId))
            {
                Logger.Info($"{nameof(HandleCancelCallNotification)} : Call was cancelled by cloud.");

                // The session goes into cancellation history before the system is asked to end the
                // call.
                VoipCloudWrapper.UpdateCancellationHistory(sessionId);
                VoipManager.RequestSystemToEndCall();

                // Only an UNAUTHORIZED_ACCESS reason tells the user about a missed call; other
                // reasons end the call silently.
                if (reason == TAAppConnectionStatus.UNAUTHORIZED_ACCESS.ToString())
                {
                    NotifyUserAboutMissedCallAsync().FireAndForgetSafeAsync();
                }
            }
        }

        /// <summary>
        /// Returns true once a rejection has been reported. The checks run in order: permissions
        /// actively denied, already in a call, then demo mode, which is reported as SYSTEM_ERROR.
        /// Only the permission case is tracked.
        /// </summary>
        private static async Task<bool> CheckAndReportRejectedReason(VoipCallInfo voipCallInfo)
        {
            var hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();

            DroidVoipPermissionHelper.LogPermissionValues();

            if (DroidVoipPermissionHelper.OneOrMorePermissionsWasActivilyDeniedByUser)
            {
                Logger.Error($"{nameof(CheckAndReportRejectedReason)} : One or more permissions not granted.");
                TrackRejectedCall(TAAppRejectedReasonCode.NO_PERMISSON);
                await EnsureCloudStateIsValid();
                await VoipCloudWrapper.ReportCallRejectedAsync(voipCallInfo, TAAppRejectedReasonCode.NO_PERMISSON);
                return true;
            }

            if (VoipManager.IsInCall())
            {
                Logger.Info($"{nameof(CheckAndReportRejectedReason)} : Already In Call.");
                await EnsureCloudStateIsValid();
                await VoipCloudWrapper.ReportCallRejectedAsync(voipCallInfo, TAAppRejectedReasonCode.ALREADY_IN_CALL);
                return true;
            }

            if (hearingModel.DemoMode)
            {
                Logger.Info($"{nameof(CheckAndReportRejectedReason)} : Is in DemoMode.");
                await EnsureCloudStateIsValid();
                await VoipCloudWrapper.ReportCallRejectedAsync(voipCallInfo, TAAppRejectedReasonCode.SYSTEM_ERROR);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Requests the mandatory VoIP permissions and registers the call with Telecom from the
        /// callback. Without a Granted status, a TelecomManager or a phone account handle, the
        /// callback returns without reporting anything to the cloud.
        /// </summary>
        public static async Task ReportIncomingCallToOS(VoipCallInfo? voipCallInfo)
        {
            Logger.Info($"{nameof(ReportIncomingCallToOS)}");

            try
            {
                CrossPlatformPermissions.RequestPermissionsMandatoryForVoip(true, permissionStatus =>
                {
                    if (permissionStatus != PermissionStatus.Granted)
                        return;

                    if (Application.Context.GetSystemService(Context.TelecomService) is not TelecomManager telecomManager)
                        return;

                    var handle = DroidVoipCallingPrepManager.RegisterAndGetPhoneAccountHandle();
                    if (handle is null)
                        return;

                    var callInfo = new Bundle();
                    // The caller name becomes a SIP address, so Telecom shows it as the incoming
                    // party.
                    var uriNumber = Android.Net.Uri.FromParts(PhoneAccount.SchemeSip, voipCallInfo!.Payload?.CallerName, null);
                    callInfo.PutParcelable(TelecomManager.ExtraIncomingCallAddress, uriNumber);
                    callInfo.PutParcelable(TelecomManager.ExtraPhoneAccountHandle, handle);
                    // The call is offered with video sent and received both enabled.
                    callInfo.PutInt(TelecomManager.ExtraStartCallWithVideoState, (int)(VideoProfileState.TxEnabled | VideoProfileState.RxEnabled));

                    // ActiveCall is set before Telecom is asked, so VoipManager already holds the
                    // call when the incoming call is added.
                    VoipManager.ActiveCall = voipCallInfo;
                    Logger.Info($"{nameof(ReportIncomingCallToOS)} : Adding Incoming Call to Telecom Manager.");
                    telecomManager.AddNewIncomingCall(handle, callInfo);

                    Logger.Info($"{nameof(ReportIncomingCallToOS)} : Call reported to OS successfully");
                    // The cloud is told the call arrived without waiting on it. See
                    // ReportCallReceivedInBackground for what a failed report does.
                    ReportCallReceivedInBackground(voipCallInfo).FireAndForgetSafeAsync();

                    // Time window giving the user time to answer the call before we time it out..
                    Task.Run(async () =>
                    {
                        // 60000 ms is the 60-second answer window. A connected call is left alone,
                        // and a call whose CallID no longer matches is ignored.
                        await Task.Delay(60000);

                        if (VoipManager.IsConnected)
                        {
                            return;
                        }

                        if (VoipManager.IsInCall(voipCallInfo.CallID))
                        {
                            Logger.Info($"{nameof(ReportIncomingCallToOS)} : Call not answered - Will end call due to timeout.");

                            VoipManager.RequestSystemToEndCall();

                            NotifyUserAboutMissedCallAsync().FireAndForgetSafeAsync();

                            TrackRejectedCall(TAAppRejectedReasonCode.CALL_NOT_ANSWERED_IN_TIME);
                            Tracker.GetEvent<ILiveAssistanceEvent>().SessionStarted(false, "TimedOut", null);

                            // The timed-out call is ended, the user is told, it is tracked, and
                            // last it is reported to the cloud as CALL_NOT_ANSWERED_IN_TIME.
                            await VoipCloudWrapper.ReportCallRejectedAsync(voipCallInfo, TAAppRejectedReasonCode.CALL_NOT_ANSWERED_IN_TIME);
                        }
                    });
                });
            }
            catch (Exception e)
            {
                Logger.Error(e, $"ReportIncomingCallToOS");
                // Errors raised by the permission request are logged and the call is reported
                // rejected as SYSTEM_ERROR.
                await VoipCloudWrapper.ReportCallRejectedAsync(voipCallInfo!, TAAppRejectedReasonCode.SYSTEM_ERROR);
            }
        }

        /// <summary>
        /// Saves the missed-call timestamp first and calls AppStateManager.WaitAsync with 2
        /// seconds. It then posts a local notification if the app is not focused; otherwise it runs
        /// the startup manager.
        /// </summary>
        private static async Task NotifyUserAboutMissedCallAsync()
        {
            SetLAMissedCallTimeStamp();
            await AppStateManager.WaitAsync(TimeSpan.FromSeconds(2));

            if (!AppStateManager.IsAppFocused)
            {
                SendLiveAssistanceMissedCallNotification();
                return;
            }

            PresentLiveAssistanceMissedCallDialog();
        }

        private static void PresentLiveAssistanceMissedCallDialog()
        {
            IStartupManager startupManager = Mvx.IoCProvider.GetSingleton<IStartupManager>();
            // The dialog is not built here; starting the startup manager is the way it is
            // presented.
            startupManager.Start();
        }

        private static void SetLAMissedCallTimeStamp()
        {
            // Invariant culture keeps the stored timestamp format independent of the device
            // locale.
            PersistenceManager.SetUserSetting("settings.la.missedCall.timestamp", DateTime.Now.ToString(CultureInfo.InvariantCulture));
        }

        private static void SendLiveAssistanceMissedCallNotification()
        {
            var localNotification = Mvx.IoCProvider.Resolve<ILocalNotification>();

            var title = new StringsIds(nameof(Resources.Strings.AssistLiveNotificationTitle));
            var text = new StringsIds(nameof(Resources.Strings.AssistLiveNotificationBodyText));

            // Key and value are both the constant's name; HandleLocalNotifications checks for
            // exactly this pair.
            var intentExtras = new Dictionary<string, string>() { { MissedCallNotificationIntentExtra, MissedCallNotificationIntentExtra } };

            localNotification.SendLocalNotification(title.Text, default, text.Text, LocalNotificationIdentifier.LiveAssistanceMissedCall, true, intentExtras);
        }

        private const string MissedCallNotificationIntentExtra = nameof(MissedCallNotificationIntentExtra);

        /// <summary>
        /// Checks for the missed-call extra first, then the permission extra. Any other intent,
        /// including null, starts the startup manager. The rules' ExecuteAsync is not awaited.
        /// </summary>
        public static void HandleLocalNotifications(Intent intent)
        {
            if (intent != null && intent.HasExtra(MissedCallNotificationIntentExtra) && intent.GetStringExtra(MissedCallNotificationIntentExtra) == MissedCallNotificationIntentExtra)
            {
                IStartupManager startupManager = Mvx.IoCProvider.Resolve<IStartupManager>();
                LiveAssistanceMissedCallRule rule = startupManager.GetRule<LiveAssistanceMissedCallRule>();
                rule.ExecuteAsync();
            }
            else if (intent != null && intent.HasExtra(RunLiveAssistancePermissionRuleIntentExtra) && intent.GetStringExtra(RunLiveAssistancePermissionRuleIntentExtra) == RunLiveAssistancePermissionRuleIntentExtra)
            {
                IStartupManager startupManager = Mvx.IoCProvider.Resolve<IStartupManager>();
                LiveAssistancePermissionRule rule = startupManager.GetRule<LiveAssistancePermissionRule>();
                rule.ExecuteAsync();
            }
            else
            {
                IStartupManager startupManager = Mvx.IoCProvider.Resolve<IStartupManager>();
                startupManager.Start();
            }
        }

        /// <summary>
        /// Only two reason codes produce tracking events; every other code is just logged.
        /// </summary>
        private static void TrackRejectedCall(TAAppRejectedReasonCode reasonCode)
        {
            switch (reasonCode)
            {
                case TAAppRejectedReasonCode.CALL_NOT_ANSWERED_IN_TIME:
                    Tracker.GetEvent<ILiveAssistanceEvent>().SessionNotAnswered();
                    break;

                case TAAppRejectedReasonCode.NO_PERMISSON:
                    {
                        // The three permissions are read at the moment of tracking, so the event
                        // reflects their current state rather than the state when the call
                        // arrived.
                        var isRecordAudioPermissionMissing = Application.Context.CheckSelfPermission(Android.Manifest.Permission.RecordAudio) != Permission.Granted;
                        var isCameraPermissionMissing = Application.Context.CheckSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted;
                        var isManageOwnCallsPermissionMissing = Application.Context.CheckSelfPermission(Android.Manifest.Permission.ManageOwnCalls) != Permission.Granted;
                        Tracker.GetEvent<ILiveAssistanceEvent>().CallRejectedDueToPermissions(isRecordAudioPermissionMissing, isCameraPermissionMissing, isManageOwnCallsPermissionMissing);
                        break;
                    }

                default:
                    Logger.Info($"{nameof(TrackRejectedCall)} : Not tracking reason code={reasonCode}");
                    break;
            }
        }

        private static async Task ReportCallReceivedInBackground(VoipCallInfo voipCallInfo)
        {
            await EnsureCloudStateIsValid();

            // When the cloud does not confirm receipt, the session is recorded as cancelled and
            // the ringing call is ended.
            if (!await VoipCloudWrapper.ReportCallReceivedAsync(voipCallInfo))
            {
                VoipCloudWrapper.UpdateCancellationHistory(voipCallInfo.Payload.SessionId);
                VoipManager.RequestSystemToEndCall();
            }
        }

        /// <summary>
        /// Registration is requested only when the cloud manager has no registration info, that is,
        /// when it equals default.
        /// </summary>
        private static async Task EnsureCloudStateIsValid()
        {
            if (Mvx.IoCProvider.Resolve<ICloudManager>().CurrentRegistrationInfo == default)
            {
                Logger.Trace("EnsureCloudStateIsValid : Cloud not yet initialized, authentication will populate the current registration info");
                await RequestAuthentication();
            }
        }

        /// <summary>
        /// Checks the registration info again, queues the registration job and waits a fixed
        /// second. It does not wait for the job to finish, so the info can still be missing
        /// afterward.
        /// </summary>
        private static async Task RequestAuthentication()
        {
            var cloudManager = Mvx.IoCProvider.GetSingleton<ICloudManager>();
            if (cloudManager.CurrentRegistrationInfo == default)
            {
                Logger.Info($"{nameof(RequestAuthentication)} : {nameof(cloudManager.CurrentRegistrationInfo)} is null, Starting Registration process.");
                RegistrationScheduler.EnqueueRegistration(Application.Context);
                await Task.Delay(1000);
            }
        }
    }
}
