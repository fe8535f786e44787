// Stand-in for Android: dialogs, notifications, pending intents and services (notifications posted are kept; services run their lifecycle).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    /// <summary>Options for starting an activity; the custom animation's resources are kept in the bundle.</summary>
    public class ActivityOptions : Java.Lang.Object
    {
        readonly Bundle bundle = new Bundle();
        public static ActivityOptions MakeCustomAnimation(Context context, int enterResId, int exitResId)
        {
            var options = new ActivityOptions();
            options.bundle.PutInt("android:activity.animEnterRes", enterResId);
            options.bundle.PutInt("android:activity.animExitRes", exitResId);
            return options;
        }
        public Bundle ToBundle() => new Bundle(bundle);
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        Window window;
        public Dialog(Context context) { Context = context; }
        public Dialog(Context context, int themeResId) { Context = context; }
        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Context Context { get; }
        public Window Window => window ??= new Window(Context);
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public void SetCancelable(bool flag) => Cancelable = flag;
        public bool RequestWindowFeature(int featureId) => true;
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetContentView(View view) => Window.SetContentView(view);
        public void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);
        public View FindViewById(int id) => Window.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);
        public virtual void Show() { IsShowing = true; ShowEvent?.Invoke(this, EventArgs.Empty); DialogShown?.Invoke(this); }
        /// <summary>Host: raised for every dialog shown.</summary>
        public static event Action<Dialog> DialogShown;
        public virtual void Dismiss() { if (!IsShowing) return; IsShowing = false; DismissEvent?.Invoke(this, EventArgs.Empty); }
        public virtual void Cancel() { CancelEvent?.Invoke(this, EventArgs.Empty); Dismiss(); }
        public virtual void Hide() => IsShowing = false;
        public event EventHandler ShowEvent;
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 1073741824, NoCreate = 536870912, CancelCurrent = 268435456, UpdateCurrent = 134217728, Immutable = 67108864, Mutable = 33554432 }

    public sealed class PendingIntent : Java.Lang.Object, IParcelable
    {
        enum Kind { Activity, Broadcast, Service }
        readonly Kind kind;
        readonly Context context;
        PendingIntent(Kind kind, Context context, int requestCode, Intent intent, PendingIntentFlags flags) { this.kind = kind; this.context = context; RequestCode = requestCode; Intent = intent; Flags = flags; }
        public int RequestCode { get; }
        public Intent Intent { get; }
        public PendingIntentFlags Flags { get; }
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Activity, context, requestCode, intent, flags);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Broadcast, context, requestCode, intent, flags);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Service, context, requestCode, intent, flags);
        /// <summary>What tapping the notification (or action) does: start the activity, deliver the broadcast, start the service, each time with a fresh copy of the intent, as Android delivers it.</summary>
        public void Send()
        {
            switch (kind)
            {
                case Kind.Activity: context.StartActivity(new Intent(Intent)); break;
                case Kind.Broadcast: ActivityThread.SendToReceiverClass(context, new Intent(Intent)); break;
                case Kind.Service: context.StartService(new Intent(Intent)); break;
            }
        }
        public void Cancel() { }
    }

    public enum NotificationImportance { Unspecified = -1000, None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
    public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }
    public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }

    public class NotificationChannel : Java.Lang.Object, IParcelable
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance) : this(id, name?.ToString(), importance) { }
        public string Id { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public NotificationImportance Importance { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public Android.Net.Uri Sound { get; private set; }
        public Android.Media.AudioAttributes AudioAttributes { get; private set; }
        public bool ShouldVibrate { get; private set; }
        public bool ShouldShowLights { get; private set; }
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { Sound = sound; AudioAttributes = audioAttributes; }
        public void EnableVibration(bool vibration) => ShouldVibrate = vibration;
        public void EnableLights(bool lights) => ShouldShowLights = lights;
        public void SetShowBadge(bool showBadge) { }
        public void SetVibrationPattern(long[] pattern) { }
    }

    public class Notification : Java.Lang.Object, IParcelable
    {
        public Notification() { }
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public int Icon { get; internal set; }
        public PendingIntent ContentIntent { get; set; }
        public PendingIntent FullScreenIntent { get; internal set; }
        public bool Ongoing { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public string Category { get; set; }
        public long When { get; set; }
        public IList<Action> Actions { get; } = new List<Action>();
        public Bundle Extras { get; } = new Bundle();

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent) { Icon = icon; Title = title; ActionIntent = intent; }
            public int Icon { get; }
            public string Title { get; }
            public PendingIntent ActionIntent { get; }

            public class Builder : Java.Lang.Object
            {
                readonly Action action;
                public Builder(int icon, string title, PendingIntent intent) { action = new Action(icon, title, intent); }
                public Builder(int icon, Java.Lang.ICharSequence title, PendingIntent intent) : this(icon, title?.ToString(), intent) { }
                public Action Build() => action;
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();
            public Builder(Context context, string channelId) { n.ChannelId = channelId; }
            public Builder(Context context) { }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { n.Icon = icon; return this; }
            public Builder SetLargeIcon(Bitmap b) => this;
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            public Builder SetFullScreenIntent(PendingIntent intent, bool highPriority) { n.FullScreenIntent = intent; return this; }
            public Builder SetOngoing(bool ongoing) { n.Ongoing = ongoing; return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Builder SetCategory(string category) { n.Category = category; return this; }
            public Builder SetUsesChronometer(bool b) => this;
            public Builder SetShowWhen(bool show) => this;
            public Builder SetWhen(long when) { n.When = when; return this; }
            public Builder SetChannelId(string channelId) { n.ChannelId = channelId; return this; }
            public Builder AddAction(Action action) { n.Actions.Add(action); return this; }
            public Builder SetStyle(Style style) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetVisibility(NotificationVisibility visibility) => this;
            public Builder SetPriority(int pri) => this;
            public Notification Build() => n;
        }

        public abstract class Style : Java.Lang.Object { }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string cs) { Text = cs; return this; }
            public string Text { get; private set; }
        }
    }

    /// <summary>Holds the channels and the notifications posted (by id) for the run.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        readonly Dictionary<(string, int), Notification> active = new Dictionary<(string, int), Notification>();
        NotificationManager() { }
        public static NotificationManager FromContext(Context context) => Instance;
        /// <summary>Whether the user allows the app's notifications. The host may set it.</summary>
        public static bool Enabled { get; set; } = true;
        public bool AreNotificationsEnabled() => Enabled;
        public bool CanUseFullScreenIntent() => true;
        public NotificationImportance Importance => Enabled ? NotificationImportance.Default : NotificationImportance.None;
        public void CreateNotificationChannel(NotificationChannel channel) { lock (channels) channels[channel.Id] = channel; }
        public void DeleteNotificationChannel(string channelId) { lock (channels) channels.Remove(channelId); }
        public NotificationChannel GetNotificationChannel(string channelId) { lock (channels) return channels.TryGetValue(channelId, out var c) ? c : null; }
        public IList<NotificationChannel> NotificationChannels { get { lock (channels) return channels.Values.ToList(); } }
        public void Notify(int id, Notification notification) => Notify(null, id, notification);
        public void Notify(string tag, int id, Notification notification) { lock (active) active[(tag, id)] = notification; }
        public void Cancel(int id) => Cancel(null, id);
        public void Cancel(string tag, int id) { lock (active) active.Remove((tag, id)); }
        public void CancelAll() { lock (active) active.Clear(); }
        /// <summary>The notifications showing now.</summary>
        public IReadOnlyList<Notification> ActiveNotifications { get { lock (active) return active.Values.ToList(); } }
    }

    public enum Importance { Foreground = 100, ForegroundService = 125, Visible = 200, Perceptible = 230, Service = 300, Cached = 400, Gone = 1000 }

    /// <summary>The app's process and tasks as the system sees them.</summary>
    public class ActivityManager : Java.Lang.Object
    {
        internal ActivityManager() { }

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
            public string ProcessName { get; set; }
            public IList<string> PkgList { get; set; } = new List<string>();
        }

        public class AppTask : Java.Lang.Object
        {
            public bool ExcludedFromRecents { get; private set; }
            public void SetExcludeFromRecents(bool exclude) => ExcludedFromRecents = exclude;
            public void FinishAndRemoveTask() { foreach (var a in ActivityThread.Activities) a.Finish(); }
        }

        readonly AppTask task = new AppTask();
        /// <summary>The app's process: in the foreground while one of its activities is resumed.</summary>
        public IList<RunningAppProcessInfo> RunningAppProcesses => new List<RunningAppProcessInfo>
        {
            new RunningAppProcessInfo
            {
                ProcessName = Application.Context.PackageName,
                Importance = ActivityThread.Activities.Any(a => a.state == Activity.State.Resumed) ? Importance.Foreground : Importance.Cached,
                PkgList = new List<string> { Application.Context.PackageName },
            },
        };
        public IList<AppTask> AppTasks => ActivityThread.Activities.Count > 0 ? new List<AppTask> { task } : new List<AppTask>();
        public bool IsLowRamDevice => false;
    }

    public class KeyguardManager : Java.Lang.Object
    {
        /// <summary>Whether the screen is locked. The host may set it.</summary>
        public static bool Locked { get; set; }
        public bool IsKeyguardLocked => Locked;
        public bool IsDeviceLocked => Locked;
        public bool InKeyguardRestrictedInputMode() => Locked;
        public void RequestDismissKeyguard(Activity activity, Java.Lang.Object callback) => Locked = false;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public bool DirectBootAware { get; set; }
        public string Process { get; set; }
        public Android.Content.PM.ForegroundService ForegroundServiceType { get; set; }
    }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }
    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }
    public enum StopForegroundFlags { Remove = 1, Detach = 2 }

    public abstract class Service : ContextWrapper
    {
        protected Service() { }
        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Application Application => Application.Current;
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);
        public virtual bool OnUnbind(Intent intent) => false;
        public virtual void OnDestroy() { }
        public virtual void OnTaskRemoved(Intent rootIntent) { }
        public bool IsForeground { get; private set; }
        public Notification ForegroundNotification { get; private set; }
        public void StartForeground(int id, Notification notification) { IsForeground = true; ForegroundNotification = notification; NotificationManager.Instance.Notify(id, notification); }
        public void StartForeground(int id, Notification notification, Android.Content.PM.ForegroundService foregroundServiceType) => StartForeground(id, notification);
        public void StopForeground(bool removeNotification) => IsForeground = false;
        public void StopForeground(StopForegroundFlags flags) => IsForeground = false;
        public void StopSelf() => ActivityThread.StopService(this);
        public void StopSelf(int startId) => StopSelf();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ForegroundService { TypeNone = 0, TypeDataSync = 1, TypeMediaPlayback = 2, TypePhoneCall = 4, TypeLocation = 8, TypeConnectedDevice = 16, TypeMicrophone = 128 }
}
