/*
 * Builds and posts Android local notifications and cancels them by identifier.
 * SendLocalNotification assembles an expanded-text notification with a tap intent that opens the
 * requested activity, carrying every extra as a string. It makes sure the channel exists before
 * posting.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Gandalf.Classes;
using Gandalf.Droid.Platform.Notifications;
using Gandalf.Managers;
using Java.Lang;

namespace Gandalf.Droid.Platform.LocalNotification
{
    /// <summary>
    /// Posts local notifications on the "defaultGNChannel" channel; each uses its identifier's value
    /// as the notification id, so a new one replaces the one before with the same identifier.
    /// </summary>
    public class DroidLocalNotification : ILocalNotification
    {
        private readonly Context _context = Application.Context;

        public void SendLocalNotification(
            string title,
            string subtitle,
            string body,
            LocalNotificationIdentifier identifier,
            bool playSound = true,
            Dictionary<string, string> extras = null,
            double? delay = null,
            Type androidActivityType = null)
        {
            if (delay != null)
            {
                // Delayed scheduling is not supported. A non-null delay throws before anything is
                // built or posted.
                throw new NotImplementedException("delay");
            }

            // Takes the dark theme's brand colour at full opacity, cast to the int colour that the
            // builder expects.
            var color = Extensions.ColorExtension.ToDroidColor(SharedThemeManager.DarkTheme.Brand, 1.0f);

            var bigTextStyle = new NotificationCompat.BigTextStyle().BigText(body);
            bigTextStyle.SetBigContentTitle(title);
            bigTextStyle.BigText(body);

            var builder = new NotificationCompat.Builder(_context, "defaultGNChannel")
                .SetContentTitle(title)
                .SetSubText(subtitle)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetColor((int)color)
                .SetSmallIcon(Resource.Drawable.logo_white_rounded_small)
                .SetStyle(bigTextStyle);

            // A null activity type falls back to MainActivity.
            var activityToGo = androidActivityType ?? typeof(MainActivity);

            var resultIntent = new Intent(_context, activityToGo);
            // ClearTop closes the activities above the target if it is already in the task,
            // bringing the target to the front.
            resultIntent.AddFlags(ActivityFlags.ClearTop);
            PendingIntent resultPendingIntent;

            if (extras != null && extras.Count > 0)
            {
                //HACK: Quick and dirty solution to solve the problem with launching the right activity
                // when clicking certain kinds of notifications.
                if (extras.ContainsKey("LiveAssistanceChatlNotificationIntentExtra"))
                {
                    // The replacement intent goes to LiveSupportActivity regardless of
                    // androidActivityType, and it is created without the ClearTop flag.
                    resultIntent = new Intent(_context, typeof(LiveSupportActivity));
                }

                foreach (var extra in extras)
                {
                    resultIntent.PutExtra(extra.Key, extra.Value);
                }
            }

            // Every notification uses request code 0. Pending intents are matched without regard
            // to extras, so with UpdateCurrent a later notification aimed at the same activity
            // replaces the extras of an earlier one. OneShot lets each pending intent fire only
            // once.
            resultPendingIntent = PendingIntent.GetActivity(_context, 0, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

            builder.SetContentIntent(resultPendingIntent);

            var notificationManager = (NotificationManager)_context.GetSystemService(Android.Content.Context.NotificationService);
            // The channel is ensured right before posting, so posting does not depend on it having
            // been created elsewhere.
            NotificationChannelHelper.CreateGnChannel(notificationManager, _context);
            // The identifier's numeric value serves as the notification id.
            notificationManager.Notify((int)identifier, builder.Build());
        }

        public event LocalNotificationTapped OnLiveAssistanceChatMessageLocalNotificationTapped;

        public void RaiseLiveAssistanceChatMessageLocalNotificationTappedEvent()
        {
        }

        public void DismissAllNotifications()
        {
            using (var notificationManager = (NotificationManager)_context.GetSystemService(Android.Content.Context.NotificationService))
            {
                // Cancels every notification this app has posted, including ones not sent through
                // this class.
                notificationManager.CancelAll();
            }
        }

        public void DismissNotifications(params LocalNotificationIdentifier[] identifiers)
        {
            using (var notificationManager = (NotificationManager)_context.GetSystemService(Android.Content.Context.NotificationService))
            {
                // Each identifier's numeric value is cancelled as a notification id; an empty
                // array cancels nothing.
                foreach (var i in identifiers)
                {
                    notificationManager.Cancel((int)i);
                }
            }
        }
    }
}
