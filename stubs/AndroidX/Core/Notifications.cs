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
            internal abstract void Apply(Notification.Builder builder);
        }

        public class BigTextStyle : Style
        {
            string bigText;
            string title;
            string summary;

            public BigTextStyle() { }
            public BigTextStyle(Builder builder) { builder.SetStyle(this); }

            public BigTextStyle BigText(string text) { bigText = text; return this; }
            public BigTextStyle SetBigContentTitle(string text) { title = text; return this; }
            public BigTextStyle SetSummaryText(string text) { summary = text; return this; }

            internal override void Apply(Notification.Builder builder)
            {
                var style = new Notification.BigTextStyle().BigText(bigText);
                if (title != null) style.SetBigContentTitle(title);
                if (summary != null) style.SetSummaryText(summary);
                builder.SetStyle(style);
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification.Builder builder;
            Style style;

            public Builder(Context context, string channelId) { builder = new Notification.Builder(context, channelId); }
            [Obsolete]
            public Builder(Context context) { builder = new Notification.Builder(context); }

            public Builder SetSmallIcon(int icon) { builder.SetSmallIcon(icon); return this; }
            public Builder SetLargeIcon(Bitmap icon) { builder.SetLargeIcon(icon); return this; }
            public Builder SetContentTitle(string title) { builder.SetContentTitle(title); return this; }
            public Builder SetContentText(string text) { builder.SetContentText(text); return this; }
            public Builder SetSubText(string text) { builder.SetSubText(text); return this; }
            public Builder SetContentIntent(PendingIntent intent) { builder.SetContentIntent(intent); return this; }
            public Builder SetDeleteIntent(PendingIntent intent) { builder.SetDeleteIntent(intent); return this; }
            public Builder SetFullScreenIntent(PendingIntent intent, bool highPriority) { builder.SetFullScreenIntent(intent, highPriority); return this; }
            public Builder SetAutoCancel(bool autoCancel) { builder.SetAutoCancel(autoCancel); return this; }
            public Builder SetOngoing(bool ongoing) { builder.SetOngoing(ongoing); return this; }
            public Builder SetOnlyAlertOnce(bool onlyAlertOnce) { builder.SetOnlyAlertOnce(onlyAlertOnce); return this; }
            public Builder SetCategory(string category) { builder.SetCategory(category); return this; }
            public Builder SetChannelId(string channelId) { builder.SetChannelId(channelId); return this; }
            public Builder SetColor(int argb) { builder.SetColor(argb); return this; }
            public Builder SetPriority(int priority) { builder.SetPriority(priority); return this; }
            public Builder SetVisibility(int visibility) { builder.SetVisibility((NotificationVisibility)visibility); return this; }
            public Builder SetWhen(long when) { builder.SetWhen(when); return this; }
            public Builder SetShowWhen(bool show) { builder.SetShowWhen(show); return this; }
            public Builder SetSound(Android.Net.Uri sound) { builder.SetSound(sound); return this; }
            public Builder SetDefaults(int defaults) { builder.SetDefaults((NotificationDefaults)defaults); return this; }
            public Builder SetVibrate(long[] pattern) { builder.SetVibrate(pattern); return this; }
            public Builder SetProgress(int max, int progress, bool indeterminate) { builder.SetProgress(max, progress, indeterminate); return this; }
            public Builder SetNumber(int number) { builder.SetNumber(number); return this; }
            public Builder SetTicker(string ticker) { builder.SetTicker(ticker); return this; }
            public Builder SetGroup(string group) { builder.SetGroup(group); return this; }
            public Builder SetExtras(Bundle extras) { builder.SetExtras(extras); return this; }
            public Builder SetStyle(Style newStyle) { style = newStyle; return this; }
            public Builder AddAction(int icon, string title, PendingIntent intent) { builder.AddAction(icon, title, intent); return this; }
            public Builder AddFlags(int flags) { extraFlags |= flags; return this; }
            int extraFlags;

            public Notification Build()
            {
                style?.Apply(builder);
                var notification = builder.Build();
                notification.Flags |= (NotificationFlags)extraFlags;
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

