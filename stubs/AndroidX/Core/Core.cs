// Stand-in for AndroidX: androidx.core (ContextCompat, ActivityCompat, ResourcesCompat, DrawableCompat, ColorUtils, ViewCompat, HtmlCompat, FileProvider, JobIntentService, NotificationCompat).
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
using Java.Util.Concurrent;

namespace AndroidX.Core.Content
{
    [Register("androidx/core/content/ContextCompat")]
    public class ContextCompat : Java.Lang.Object
    {
        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
        public static Color GetColor(Context context, int id) => context.GetColor(id);
        public static ColorStateList GetColorStateList(Context context, int id) => context.GetColorStateList(id);
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
        public static IExecutor GetMainExecutor(Context context) => context.MainExecutor;
        public static void StartForegroundService(Context context, Intent intent) => context.StartForegroundService(intent);
        public static Java.IO.File[] GetExternalFilesDirs(Context context, string type) => new[] { context.GetExternalFilesDir(type) };
    }

    /// <summary>Hands out content:// uris for files under the app's folders.</summary>
    [Register("androidx/core/content/FileProvider")]
    public class FileProvider : ContentProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            new Android.Net.Uri.Builder().Scheme("content").Authority(authority).Path(file.AbsolutePath).Build();

        public override bool OnCreate() => true;
    }
}

namespace AndroidX.Core.Content.Resources
{
    [Register("androidx/core/content/res/ResourcesCompat")]
    public sealed class ResourcesCompat : Java.Lang.Object
    {
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id, theme);
        public static Color GetColor(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetColor(id, theme);
        public static Typeface GetFont(Context context, int id) => context.Resources.GetFont(id);
    }
}

namespace AndroidX.Core.App
{
    [Register("androidx/core/app/ActivityCompat")]
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
        public static void FinishAffinity(Android.App.Activity activity) => activity.FinishAffinity();
    }

    /// <summary>A service whose work items are handed to OnHandleWork one at a time, off the main thread.</summary>
    [Register("androidx/core/app/JobIntentService")]
    public abstract class JobIntentService : Service
    {
        static readonly Dictionary<Type, JobIntentService> services = new Dictionary<Type, JobIntentService>();
        static readonly object gate = new object();

        protected JobIntentService() { }
        protected JobIntentService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override IBinder OnBind(Intent intent) => null;

        protected abstract void OnHandleWork(Intent intent);

        public virtual bool OnStopCurrentWork() => true;
        public bool IsStopped { get; private set; }

        public static void EnqueueWork(Context context, Java.Lang.Class cls, int jobId, Intent work) => EnqueueWork(context, cls.Type, work);

        public static void EnqueueWork(Context context, Type serviceType, int jobId, Intent work) => EnqueueWork(context, serviceType, work);

        static void EnqueueWork(Context context, Type serviceType, Intent work)
        {
            if (work == null)
            {
                throw new Java.Lang.IllegalArgumentException("work must not be null");
            }
            JobIntentService service;
            lock (gate)
            {
                if (!services.TryGetValue(serviceType, out service))
                {
                    service = (JobIntentService)Activator.CreateInstance(serviceType);
                    service.AttachBaseContext(context.ApplicationContext ?? context);
                    service.OnCreate();
                    services[serviceType] = service;
                }
            }
            service.Run(work);
        }

        readonly object workGate = new object();
        System.Threading.Tasks.Task last = System.Threading.Tasks.Task.CompletedTask;

        void Run(Intent work)
        {
            lock (workGate)
            {
                last = last.ContinueWith(_ => OnHandleWork(work), System.Threading.Tasks.TaskScheduler.Default);
            }
        }
    }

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

namespace AndroidX.Core.Graphics
{
    [Register("androidx/core/graphics/ColorUtils")]
    public sealed class ColorUtils : Java.Lang.Object
    {
        /// <summary>Mixes two ARGB colours: ratio 0 gives the first, 1 the second.</summary>
        public static int BlendARGB(int color1, int color2, float ratio)
        {
            var inverse = 1f - ratio;
            var a = ((color1 >> 24) & 0xFF) * inverse + ((color2 >> 24) & 0xFF) * ratio;
            var r = ((color1 >> 16) & 0xFF) * inverse + ((color2 >> 16) & 0xFF) * ratio;
            var g = ((color1 >> 8) & 0xFF) * inverse + ((color2 >> 8) & 0xFF) * ratio;
            var b = (color1 & 0xFF) * inverse + (color2 & 0xFF) * ratio;
            return ((int)a << 24) | ((int)r << 16) | ((int)g << 8) | (int)b;
        }

        /// <summary>An opaque colour from hue (0..360), saturation and lightness (0..1).</summary>
        public static int HSLToColor(float[] hsl)
        {
            float h = hsl[0], s = hsl[1], l = hsl[2];
            var c = (1f - Math.Abs(2 * l - 1f)) * s;
            var m = l - 0.5f * c;
            var x = c * (1f - Math.Abs((h / 60f % 2f) - 1f));
            var hueSegment = (int)h / 60;
            float r = 0, g = 0, b = 0;
            switch (hueSegment)
            {
                case 0: r = c; g = x; break;
                case 1: r = x; g = c; break;
                case 2: g = c; b = x; break;
                case 3: g = x; b = c; break;
                case 4: r = x; b = c; break;
                default: r = c; b = x; break;
            }
            int Channel(float v) => Math.Max(0, Math.Min(255, (int)Math.Round((v + m) * 255f)));
            return unchecked((int)0xFF000000) | (Channel(r) << 16) | (Channel(g) << 8) | Channel(b);
        }

        public static int SetAlphaComponent(int color, int alpha) => (color & 0x00FFFFFF) | (alpha << 24);
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    [Register("androidx/core/graphics/drawable/DrawableCompat")]
    public sealed class DrawableCompat : Java.Lang.Object
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static Android.Graphics.Drawables.Drawable Unwrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.SetTint(tint);
        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, ColorStateList tint) => drawable.SetTintList(tint);
        public static void SetTintMode(Android.Graphics.Drawables.Drawable drawable, PorterDuff.Mode tintMode) => drawable.SetTintMode(tintMode);
    }
}

namespace AndroidX.Core.View
{
    [Register("androidx/core/view/ViewCompat")]
    public class ViewCompat : Java.Lang.Object
    {
        public static void PostInvalidateOnAnimation(Android.Views.View view) => view.PostInvalidateOnAnimation();
        public static void SetElevation(Android.Views.View view, float value) => view.Elevation = value;
        public static float GetElevation(Android.Views.View view) => view.Elevation;
        public static void SetTranslationZ(Android.Views.View view, float translationZ) => view.TranslationZ = translationZ;
        public static int GenerateViewId() => Android.Views.View.GenerateViewId();
        public static bool IsAttachedToWindow(Android.Views.View view) => view.IsAttachedToWindow;
        public static bool IsLaidOut(Android.Views.View view) => view.IsLaidOut;
    }
}

namespace AndroidX.Core.Text
{
    [Register("androidx/core/text/HtmlCompat")]
    public sealed class HtmlCompat : Java.Lang.Object
    {
        public const int FromHtmlModeLegacy = 0;
        public const int FromHtmlModeCompact = 63;

        public static Android.Text.ISpanned FromHtml(string source, int flags) => Android.Text.Html.FromHtml(source, (Android.Text.FromHtmlOptions)flags);
    }
}
