// Stand-in for AndroidX: androidx.core (NotificationCompat, NotificationManagerCompat).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Core.App
{
    /// <summary>Builds notifications the way the platform's Notification.Builder does.</summary>
    [Register("androidx/core/app/NotificationCompat")]
    public class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityMin = -2;
        public const int PriorityLow = -1;
        public const int PriorityDefault = 0;
        public const int PriorityHigh = 1;
        public const int PriorityMax = 2;
        public const string CategoryCall = "call";
        public const string CategoryEvent = "event";
        public const string CategoryMessage = "msg";
        public const string CategoryAlarm = "alarm";
        public const string CategoryService = "service";
        public const string CategoryReminder = "reminder";
        public const string CategoryStatus = "status";
        public const int VisibilityPublic = 1;
        public const int VisibilityPrivate = 0;
        public const int VisibilitySecret = -1;
        public const int DefaultAll = -1;
        public const int DefaultSound = 1;
        public const int DefaultVibrate = 2;
        public const int DefaultLights = 4;

        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification.Builder builder, Notification notification);
        }

        public class BigTextStyle : Style
        {
            string bigText;
            string title;

            public BigTextStyle BigText(string text) { bigText = text; return this; }
            public BigTextStyle SetBigContentTitle(string text) { title = text; return this; }

            internal override void Apply(Notification.Builder builder, Notification notification)
            {
                // The platform style gets only the big text, not the title, and it is set on the
                // builder after Build has already run, so the built notification carries both only
                // as extras; AndroidX sets the style, title included, before building.
                builder.SetStyle(new Notification.BigTextStyle().BigText(bigText));
                notification.Extras.PutString("android.bigText", bigText);
                if (title != null)
                {
                    notification.Extras.PutString("android.title.big", title);
                }
            }
        }

        /// <summary>Collects the notification's parts; Build makes the platform notification from them.</summary>
        public class Builder : Java.Lang.Object
        {
            readonly Notification.Builder builder;
            Style style;
            string subText;
            Android.Net.Uri sound;

            public Builder(Context context, string channelId) { builder = new Notification.Builder(context, channelId); }

            public Builder SetSmallIcon(int icon) { builder.SetSmallIcon(icon); return this; }
            public Builder SetLargeIcon(Bitmap icon) { builder.SetLargeIcon(icon); return this; }
            public Builder SetContentTitle(string title) { builder.SetContentTitle(title); return this; }
            public Builder SetContentText(string text) { builder.SetContentText(text); return this; }
            public Builder SetSubText(string text) { subText = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { builder.SetContentIntent(intent); return this; }
            public Builder SetFullScreenIntent(PendingIntent intent, bool highPriority) { builder.SetFullScreenIntent(intent, highPriority); return this; }
            public Builder SetAutoCancel(bool autoCancel) { builder.SetAutoCancel(autoCancel); return this; }
            public Builder SetOngoing(bool ongoing) { builder.SetOngoing(ongoing); return this; }
            public Builder SetCategory(string category) { builder.SetCategory(category); return this; }
            public Builder SetChannelId(string channelId) { builder.SetChannelId(channelId); return this; }
            public Builder SetColor(int argb) { builder.SetColor(argb); return this; }
            public Builder SetPriority(int priority) { builder.SetPriority(priority); return this; }
            public Builder SetWhen(long when) { builder.SetWhen(when); return this; }
            public Builder SetSound(Android.Net.Uri uri) { sound = uri; return this; }
            public Builder SetStyle(Style newStyle) { style = newStyle; return this; }
            public Builder AddAction(int icon, string title, PendingIntent intent) { builder.AddAction(new Notification.Action(icon, title, intent)); return this; }

            public Notification Build()
            {
                var notification = builder.Build();
                style?.Apply(builder, notification);
                if (subText != null)
                {
                    // Sub text is added as an extra after building, not passed to the platform
                    // builder as AndroidX does.
                    notification.Extras.PutString("android.subText", subText);
                }
                if (sound != null)
                {
                    // The sound goes into the extras only as a string, and the notification's own
                    // sound stays unset, whereas AndroidX passes it to the platform builder.
                    notification.Extras.PutString("android.sound", sound.ToString());
                }
                return notification;
            }
        }
    }

    /// <summary>Posts and cancels notifications through the platform's NotificationManager.</summary>
    [Register("androidx/core/app/NotificationManagerCompat")]
    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        readonly NotificationManager manager;

        NotificationManagerCompat(Context context)
        {
            manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat(context);

        public void Notify(int id, Notification notification) => manager.Notify(id, notification);
        public void Notify(string tag, int id, Notification notification) => manager.Notify(tag, id, notification);
        public void Cancel(int id) => manager.Cancel(id);
        public void CancelAll() => manager.CancelAll();
        public bool AreNotificationsEnabled() => manager.AreNotificationsEnabled();
    }
}

