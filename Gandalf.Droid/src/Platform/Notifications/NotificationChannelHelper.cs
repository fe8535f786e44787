/*
 * Creates the app's notification channels as extensions on NotificationManager and cancels
 * notifications by id. Each create method builds the channel, optionally with sound, then
 * registers it only if no channel with that id exists yet. Because of this, later changes to name,
 * importance or sound do not reach an existing channel. The cancel helpers use a
 * NotificationManager from the application context and dispose it after use.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Resources;

namespace Gandalf.Droid.Platform.Notifications
{
    public static class NotificationChannelHelper
    {
        public const string DefaultChanelId = "defaultGNChannel";
        public const string GNVoipChanelId = "voipGNChannel";

        public static void CreateGnChannel(this NotificationManager notificationManager, Context context)
        {
            NotificationChannel channel = new NotificationChannel(DefaultChanelId, Strings.TabBarPersonalTitle, NotificationImportance.Default);
            AddSound(context, channel);
            if (notificationManager.GetNotificationChannel(DefaultChanelId) == null)
            {
                notificationManager.CreateNotificationChannel(channel);
            }
        }
        public static void CreateVoipChannel(this NotificationManager notificationManager)
        {
            // Uses max importance and the device's default ringtone, with audio attributes set to
            // sonification content and ringtone usage.
            NotificationChannel Voipchannel = new NotificationChannel(GNVoipChanelId, Strings.AssistLiveCallNotificationTitle, NotificationImportance.Max);
            var attributes = new AudioAttributes.Builder()?
                .SetContentType(AudioContentType.Sonification)?
                .SetUsage(AudioUsageKind.NotificationRingtone)?.Build();
            var uri = RingtoneManager.GetActualDefaultRingtoneUri(Android.App.Application.Context, RingtoneType.Ringtone);
            Voipchannel.SetSound(uri, attributes);

            if (notificationManager.GetNotificationChannel(GNVoipChanelId) == null)
            {
                notificationManager.CreateNotificationChannel(Voipchannel);
            }
        }

        /// <summary>
        /// Use only for arbitrary notifications. Please call for every fired notification.
        /// </summary>
        /// <param name="notificationManager"></param>
        /// <param name="context"></param>
        public static void CreateGnChannel(this NotificationManager notificationManager, Context context, NotificationChannel channel)
        {
            AddSound(context, channel);
            if (notificationManager.GetNotificationChannel(channel.Id) == null)
            {
                notificationManager.CreateNotificationChannel(channel);
            }
        }

        private static void AddSound(Android.Content.Context context, NotificationChannel channel)
        {
            // The flag is compared as the string "1", and any other value leaves the channel's
            // sound untouched.
            if (CommonConfig.SoundsEnabled == "1")
            {
                // Points at the notification sound packaged as a raw resource of this app.
                var sound = Android.Net.Uri.Parse($"android.resource://{context.PackageName}/raw/notification");
                var aa = new Android.Media.AudioAttributes.Builder()
                    .SetUsage(Android.Media.AudioUsageKind.Media)
                    .SetLegacyStreamType(Android.Media.Stream.Notification)
                    .Build();
                channel.SetSound(sound, aa);
            }
        }
        public static void CancelRosNotifications()
        {
            // Removes the remote-session notification, which the intent and rate-later handlers
            // also cancel.
            CancelNotification(Resource.Id.REQUEST_REMOTE_SESSION_NOTIFICATION_ID);
        }
        public static void CancelNotification(int notificationId)
        {
            NotificationManager notificationManager = NotificationManager.FromContext(Android.App.Application.Context);
            notificationManager?.Cancel(notificationId);
            notificationManager?.Dispose();
        }
    }
}
