/*
 * Builds and posts the system notifications for VoIP calls. The incoming-call notification has
 * accept and decline buttons and a full-screen activity; the ongoing-call notification has a
 * running timer and an end button. Both use one notification ID and one channel, so posting one
 * replaces the other, and ForceCancelNotifications removes whichever is shown. Button taps arrive
 * as broadcasts at VoipNotificationButtonsActionReceiver, told apart by the CallResponseAction
 * extra. Both builders read the IVoipManager's ActiveCall, so a call must be active before either
 * Show method is called.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using AndroidX.Core.Content;
using Gandalf.Droid.Areas.Personal.LiveSupport;
using Gandalf.Droid.Extensions;
using Gandalf.Managers.VoipManager;
using MvvmCross.Platforms.Android;
using CyveZo.App.Persistence;
using CyveZo.App.Tracking.Extensions;
using static Android.App.Notification;
using Action = Android.App.Notification.Action;

using Application = Android.App.Application;

namespace Gandalf.Droid.Platform.Notifications
{
    public class VoipNotificationPresenter
    {
        private const int VoipNotificationId = 121;
        /// <summary>
        /// Used only as a marker that ShowNotification compares to pick the ongoing-call builder;
        /// it is never placed in an intent.
        /// </summary>
        private static readonly string OngoingCallInBackground = Application.Context.PackageName + ".ongoing_call_in_background";
        private readonly IVoipManager _voipManager;


        public VoipNotificationPresenter(IVoipManager voipManager)
        {
            _voipManager = voipManager;
        }

        public void ShowIncomingNotification()
        {
            // Any value other than the marker selects the incoming-call builder, so the empty
            // string works here.
            ShowNotification(string.Empty);
        }
        public void ShowOngoingCallNotification()
        {
            ShowNotification(VoipNotificationPresenter.OngoingCallInBackground);
        }

        private void ShowNotification(string forAction)
        {
            ForceCancelNotifications();

            Notification notification = null;
            // The channel is recreated on every show, but Android only updates the name and
            // description of an existing channel, so its importance and ringtone stay as first
            // created.
            var notificationManager = CreateNotificationChannel();
            if (forAction == OngoingCallInBackground)
            {
                notification = CreateOnGoingCallNotification().Build();
            }
            else
            {
                notification = CreateInComingCallNotification().Build();
            }
            notificationManager.Notify(VoipNotificationId, notification);
        }

        /// <summary>
        /// Static so the receiver can remove the notification without a presenter instance; a null
        /// manager is skipped.
        /// </summary>
        public static void ForceCancelNotifications()
        {
            var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            notificationManager?.Cancel(VoipNotificationId);
        }

        private Builder CreateInComingCallNotification()
        {
            // Both broadcasts name the receiver class explicitly and differ only in the extra.
            var callAcceptIntent = new Intent(Application.Context, Java.Lang.Class.FromType(typeof(VoipNotificationButtonsActionReceiver)));
            callAcceptIntent.PutExtra("CallResponseAction", "CallAcceptAction");
            var callDeclineIntent = new Intent(Application.Context, Java.Lang.Class.FromType(typeof(VoipNotificationButtonsActionReceiver)));
            callDeclineIntent.PutExtra("CallResponseAction", "CallRejectAction");

            var fullscreenIntent = new Intent(Intent.ActionMain);
            fullscreenIntent.SetFlags(ActivityFlags.ReorderToFront);
            fullscreenIntent.SetFlags(ActivityFlags.NewTask);
            fullscreenIntent.SetClass(Application.Context, Java.Lang.Class.FromType(typeof(LiveSupportCallActivity)));

            // Android treats PendingIntents whose intents differ only in extras as the same one,
            // so distinct request codes 1200 and 1201 keep accept and decline apart; with one
            // shared code, UpdateCurrent would give both buttons the last extra.
            var acceptCallIntent = PendingIntent.GetBroadcast(Application.Context, 1200, callAcceptIntent, 
                                                              Android.App.PendingIntentFlags.UpdateCurrent | Android.App.PendingIntentFlags.Immutable);

            var declineCallIntent = PendingIntent.GetBroadcast(Application.Context, 1201, callDeclineIntent,
                                                               Android.App.PendingIntentFlags.UpdateCurrent | Android.App.PendingIntentFlags.Immutable);

            // Opens LiveSupportCallActivity directly when the system chooses to show the call full
            // screen instead of as a heads-up.
            var fullScreenPendingIntent = PendingIntent.GetActivity(Application.Context, 1, fullscreenIntent, 
                                                                    Android.App.PendingIntentFlags.Immutable);

            // The interpolated string turns {{0}} into a literal {0}, which string.Format fills
            // with the localized label inside a green font tag; Html.FromHtml in legacy mode then
            // renders it as coloured button text.
            var actionTextAccept = $"<font color=\"#008000\">{{0}}</font>";
            var actionAccept = new Action.Builder(Resource.Drawable.call_icon_notification,
                (Java.Lang.ICharSequence)Html.FromHtml(string.Format(actionTextAccept, global::Resources.Strings.AssistLiveCallNotificationActionAccept), FromHtmlOptions.ModeLegacy), acceptCallIntent).Build();

            var actionTextDecline = $"<font color=\"#FF0000\">{{0}}</font>";
            var actionDecline = new Action.Builder(Resource.Drawable.call_icon_notification,
                (Java.Lang.ICharSequence)Html.FromHtml(string.Format(actionTextDecline, global::Resources.Strings.AssistLiveCallNotificationActionDecline), FromHtmlOptions.ModeLegacy), declineCallIntent).Build();


            var theme = SharedThemeManager.DarkTheme;
            var brandColor = theme.Brand.ToDroidColor().ToArgb();
            // The content text replaces the literal [HCP.name] placeholder with the caller name
            // from the active call's payload; the true argument to SetFullScreenIntent marks the
            // notification high priority.
            return new Builder(Application.Context, "voipGNChannel")
                        .SetColor(brandColor)
                        .SetOngoing(true)
                        .SetContentText(global::Resources.Strings.AssistLiveCallNotificationText.Replace("[HCP.name]", _voipManager.ActiveCall.Payload.CallerName))
                        .SetContentTitle(global::Resources.Strings.AssistLiveCallNotificationTitle)
                        .SetSmallIcon(Resource.Drawable.app_icon_notification)
                        .SetCategory("call")
                        .AddAction(actionAccept)
                        .AddAction(actionDecline)
                        .SetFullScreenIntent(fullScreenPendingIntent, true);
        }

        /// <summary>
        /// Both properties read the application context on every access.
        /// </summary>
        private Android.Content.Res.Resources Resources => global::Android.App.Application.Context.Resources;
        private Android.Content.Context Context => global::Android.App.Application.Context;

        private Notification.Builder CreateOnGoingCallNotification()
        {
            // Both bitmaps are decoded on every build, but only the one matching the current night
            // mode is used.
            var bitmapDefault = BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.pulse_service);
            var bitmapDark = BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.app_icon_notification_dark);

            var hangupIntent = new Intent(Context, Java.Lang.Class.FromType(typeof(VoipNotificationButtonsActionReceiver)));
            hangupIntent.PutExtra("CallResponseAction", "CallHangUp");
            // Request codes 60 and 61 differ from those of the incoming-call intents, so these
            // PendingIntents do not overwrite the accept and decline ones.
            var hangupPendingIntent = PendingIntent.GetBroadcast(Context, 60, hangupIntent, Android.App.PendingIntentFlags.UpdateCurrent | Android.App.PendingIntentFlags.Immutable);

            var activityIntent = new Intent(Context, Java.Lang.Class.FromType(typeof(LiveSupportActivity)));
            var activityPendingIntent = PendingIntent.GetActivity(Context, 61, activityIntent, Android.App.PendingIntentFlags.Immutable);
            var hangupAction = new Action.Builder(Resource.Drawable.call_icon_notification, global::Resources.Strings.AssistLiveEndCall, hangupPendingIntent).Build();

            // SetWhen takes milliseconds since the epoch, so FromLocalToUnixTime's result is
            // multiplied by 1000; with SetUsesChronometer the timer counts up from the moment the
            // call was accepted.
            return new Notification.Builder(global::Android.App.Application.Context, "voipGNChannel")
                .SetOngoing(true)
                .SetContentText(global::Resources.Strings.AssistLiveReturnToCall)
                .SetContentTitle(global::Resources.Strings.AssistLiveOngoingVoiceCall)
                .SetSmallIcon(Resource.Drawable.app_icon_notification)
                .SetUsesChronometer(true)
                .SetCategory("call")
                .SetLargeIcon(IsDarkTheme() ? bitmapDark : bitmapDefault)
                .SetContentIntent(activityPendingIntent)
                .SetShowWhen(true)
                .SetWhen(_voipManager.ActiveCall.Accepted.FromLocalToUnixTime() * 1000)
                .AddAction(hangupAction);
        }

        private NotificationManager CreateNotificationChannel()
        {
            var notificationManager = (NotificationManager)Context.GetSystemService(global::Android.App.Application.NotificationService);

            // Importance Max lets the call appear as a heads-up; the sound is the user's default
            // ringtone, played with ringtone usage.
            var notificationChannel = new NotificationChannel("voipGNChannel", global::Resources.Strings.AssistLiveCallNotificationTitle, NotificationImportance.Max)
            {
                Description = global::Resources.Strings.AssistLiveCallNotificationTitle
            };
            notificationChannel.SetSound(Android.Media.RingtoneManager.GetActualDefaultRingtoneUri(
                                             Application.Context,
                                             Android.Media.RingtoneType.Ringtone),
                                         new Android.Media.AudioAttributes.Builder()
                                             .SetContentType(Android.Media.AudioContentType.Sonification)
                                             .SetUsage(Android.Media.AudioUsageKind.NotificationRingtone)
                                             .Build());
            notificationManager?.CreateNotificationChannel(notificationChannel);

            return notificationManager;
        }

        private bool IsDarkTheme()
        {
            // Keeps only the night bits of the UI mode: NightYes gives true, while NightNo and
            // NightUndefined both give false.
            var uiModeSetting = Resources.Configuration.UiMode.ToInt() & ((UiMode.NightMask).ToInt());
            var uiModeNightNo = UiMode.NightNo.ToInt();

            if (uiModeSetting == uiModeNightNo)
            {
                return false;
            }

            return uiModeSetting == UiMode.NightYes.ToInt();
        }
    }
}
