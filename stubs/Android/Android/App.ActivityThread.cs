// Stand-in for Android: the system side that starts activities, runs their lifecycle and answers permission requests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    /// <summary>Host: the activity stack. Starts and finishes are posted on the main loop, as Android does.</summary>
    public static class ActivityThread
    {
        static readonly List<Activity> stack = new List<Activity>();
        static readonly Handler handler = new Handler(Looper.MainLooper);

        /// <summary>The activities alive, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities { get { lock (stack) return stack.ToArray(); } }
        /// <summary>The top activity.</summary>
        public static Activity CurrentActivity { get { lock (stack) return stack.LastOrDefault(); } }
        /// <summary>Intents that name no activity of the app (browser, share, dial ...): kept, not started.</summary>
        public static List<Intent> ExternalIntents { get; } = new List<Intent>();
        /// <summary>Permissions the user refuses; every other one is granted.</summary>
        public static ISet<string> DeniedPermissions { get; } = new HashSet<string>();

        /// <summary>Host: a window of another app (a system dialog) comes over the top activity, which is paused, not stopped, until an activity is resumed again.</summary>
        public static void ShowSystemDialog() { var top = CurrentActivity; if (top?.state == Activity.State.Resumed) top.PerformPause(); }

        /// <summary>The class marked <c>[Activity(MainLauncher = true)]</c> in the assembly.</summary>
        public static Type FindLauncherActivity(Assembly assembly) =>
            assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        /// <summary>Host: starts the launcher activity of the assembly (on the main loop: pump it to run).</summary>
        public static void StartLauncherActivity(Assembly assembly)
        {
            var type = FindLauncherActivity(assembly) ?? throw new InvalidOperationException("No [Activity(MainLauncher = true)] class in " + assembly.GetName().Name);
            var intent = new Intent(Application.Current, type).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
            Application.Current.StartActivity(intent);
        }

        internal static object Create(Type type)
        {
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) return ctor.Invoke(null);
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
        }

        internal static Type Resolve(Intent intent) => Resolve(intent.Component, typeof(Activity));

        /// <summary>The app's class of the kind (activity, service ...) a component names: by its full name, or the name its attribute declares.</summary>
        internal static Type Resolve(ComponentName component, Type kind)
        {
            if (component == null) return null;
            if (component.Type != null) return component.Type;
            var name = component.ClassName;
            return Types(kind).FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(t.GetCustomAttribute<ActivityAttribute>()?.Name ?? t.GetCustomAttribute<ServiceAttribute>()?.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>An intent that names no class but the app's package and an action: the app's class of the kind that declares an intent filter for the action.</summary>
        static Type ResolveAction(Intent intent, Type kind)
        {
            if (intent.Action == null || intent.Package != Application.Current?.PackageName) return null;
            return Types(kind).FirstOrDefault(t => !t.IsAbstract && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions?.Contains(intent.Action) == true));
        }

        static IEnumerable<Type> Types(Type kind)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types.Where(kind.IsAssignableFrom)) yield return type;
            }
        }

        internal static void StartActivity(Context source, Intent intent, int requestCode, Bundle options)
        {
            var type = Resolve(intent);
            // An intent that resolves to no class of the app is only recorded here, and the call
            // returns. Android would start a matching activity of another app or throw
            // ActivityNotFoundException. An implicit intent that matches an intent filter of one
            // of the app's own activities is not resolved here either.
            if (type == null) { lock (ExternalIntents) ExternalIntents.Add(intent); return; }
            handler.Post(() => Launch(source as Activity, type, intent, requestCode));
        }

        static readonly Dictionary<Type, (LaunchMode LaunchMode, bool NoHistory)> declared = new Dictionary<Type, (LaunchMode, bool)>();

        /// <summary>
        /// The launch mode and no-history of an activity as Android reads them: from its entry in the
        /// app's AndroidManifest.xml (where the build writes an [Activity] attribute's values), else
        /// from its [Activity] attribute.
        /// </summary>
        static (LaunchMode LaunchMode, bool NoHistory) Declared(Type type)
        {
            lock (declared)
            {
                if (declared.TryGetValue(type, out var known)) return known;
                var attr = type.GetCustomAttribute<ActivityAttribute>();
                var mode = attr?.LaunchMode ?? LaunchMode.Multiple;
                var noHistory = attr?.NoHistory == true;
                XNamespace android = "http://schemas.android.com/apk/res/android";
                var entry = Android.Content.Res.ResourceTable.Manifest?.Root?.Element("application")?.Elements("activity")
                    .FirstOrDefault(e => (string)e.Attribute(android + "name") is string name && (name == type.FullName || name == attr?.Name));
                switch ((string)entry?.Attribute(android + "launchMode"))
                {
                    case "standard": mode = LaunchMode.Multiple; break;
                    case "singleTop": mode = LaunchMode.SingleTop; break;
                    case "singleTask": mode = LaunchMode.SingleTask; break;
                    case "singleInstance": mode = LaunchMode.SingleInstance; break;
                }
                if ((string)entry?.Attribute(android + "noHistory") is string value) noHistory = value == "true";
                return declared[type] = (mode, noHistory);
            }
        }

        static void Launch(Activity caller, Type type, Intent intent, int requestCode)
        {
            var mode = Declared(type).LaunchMode;
            var top = CurrentActivity;
            if ((intent.Flags & ActivityFlags.ClearTask) != 0)
            {
                foreach (var a in Activities) Close(a);
                top = null;
            }
            bool singleTop = mode != LaunchMode.Multiple || (intent.Flags & ActivityFlags.SingleTop) != 0;
            // SingleInstance is handled like SingleTask on this one stack, while Android gives
            // such an activity a task of its own.
            if ((intent.Flags & ActivityFlags.ClearTop) != 0 || mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance)
            {
                var existing = Activities.LastOrDefault(a => a.GetType() == type);
                if (existing != null)
                {
                    foreach (var a in Activities.SkipWhile(a => a != existing).Skip(1).Reverse()) Close(a);
                    if (singleTop) { Deliver(existing, intent); return; }
                    Close(existing);
                    top = CurrentActivity;
                }
            }
            else if (singleTop && top != null && top.GetType() == type && !top.IsFinishing)
            {
                Deliver(top, intent);
                return;
            }

            if (top != null && top.state == Activity.State.Resumed) top.PerformPause();
            var activity = (Activity)Create(type);
            activity.Application = Application.Current;
            activity.Attach(Application.Current);
            activity.Intent = intent;
            activity.caller = requestCode >= 0 ? caller : null;
            activity.requestCode = requestCode;
            lock (stack) stack.Add(activity);
            activity.PerformCreate(null);
            if (activity.IsFinishing) return;
            activity.PerformStart();
            activity.PerformResume();
            if (top != null && top != activity)
            {
                var noHistory = Declared(top.GetType()).NoHistory || (top.Intent?.Flags & ActivityFlags.NoHistory) != 0;
                if (noHistory) Close(top);
                else if (top.state == Activity.State.Paused) top.PerformStop();
            }
        }

        static void Deliver(Activity activity, Intent intent)
        {
            bool resumed = activity.state == Activity.State.Resumed;
            if (resumed) activity.PerformPause();
            activity.Intent = intent;
            activity.PerformNewIntent(intent);
            if (activity.state == Activity.State.Stopped) activity.PerformRestart();
            activity.PerformResume();
        }

        static void Close(Activity activity)
        {
            if (activity.state == Activity.State.Resumed) activity.PerformPause();
            if (activity.state == Activity.State.Paused || activity.state == Activity.State.Started) activity.PerformStop();
            if (activity.state != Activity.State.Destroyed) activity.PerformDestroy();
            activity.Window.DecorView.DispatchAttached(false); // the window manager removes the window's views
            lock (stack) stack.Remove(activity);
        }

        internal static void Finish(Activity activity) => handler.Post(() =>
        {
            bool wasTop = CurrentActivity == activity;
            if (activity.state == Activity.State.Resumed) activity.PerformPause();
            lock (stack) stack.Remove(activity);
            if (activity.caller != null && activity.requestCode >= 0)
                activity.caller.PerformActivityResult(activity.requestCode, activity.resultCode, activity.resultData);
            var next = CurrentActivity;
            if (wasTop && next != null && next.state != Activity.State.Resumed)
            {
                if (next.state == Activity.State.Stopped) next.PerformRestart();
                next.PerformResume();
            }
            Close(activity);
        });

        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        /// <summary>The services running now.</summary>
        public static IReadOnlyList<Service> Services { get { lock (services) return services.Values.ToArray(); } }

        /// <summary>Creates the service (once), then runs OnStartCommand, on the main loop.</summary>
        internal static ComponentName StartService(Context context, Intent intent)
        {
            var type = intent.Component != null ? Resolve(intent.Component, typeof(Service)) : ResolveAction(intent, typeof(Service));
            if (type == null || !typeof(Service).IsAssignableFrom(type)) return null;
            handler.Post(() =>
            {
                Service service;
                bool created;
                lock (services)
                {
                    created = !services.TryGetValue(type, out service);
                    if (created) { service = (Service)Create(type); service.Attach(Application.Current); services[type] = service; }
                }
                if (created) service.OnCreate();
                // The flags are always 0 and the start id is always 1 here, while Android passes a
                // new start id for each start request.
                service.OnStartCommand(intent, 0, 1);
            });
            return intent.Component ?? new ComponentName(context, type);
        }

        internal static bool StopService(Context context, Intent intent)
        {
            // Only an intent whose component carries a type finds a running service here. Android
            // also resolves a component given only by its class name.
            var type = intent.Component?.Type;
            Service service;
            lock (services) if (type == null || !services.TryGetValue(type, out service)) return false;
            StopService(service);
            return true;
        }

        internal static void StopService(Service service) => handler.Post(() =>
        {
            bool removed;
            lock (services) removed = services.Remove(service.GetType());
            if (removed) service.OnDestroy();
        });

        /// <summary>An explicit broadcast to a receiver class of the app: the receiver is created and gets it on the main loop.</summary>
        internal static void SendToReceiverClass(Context context, Intent intent)
        {
            var type = intent.Component?.Type;
            if (type != null && typeof(BroadcastReceiver).IsAssignableFrom(type))
                handler.Post(() => ((BroadcastReceiver)Create(type)).OnReceive(context, intent));
            else
                context.SendBroadcast(intent);
        }

        /// <summary>
        /// Every permission not in DeniedPermissions counts as granted, even one the app's manifest
        /// does not declare, which Android would deny.
        /// </summary>
        internal static Permission Check(string permission) => DeniedPermissions.Contains(permission) ? Permission.Denied : Permission.Granted;

        /// <summary>
        /// No dialog is shown: the results come straight from Check on the main loop, while Android
        /// asks the user for dangerous permissions.
        /// </summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            handler.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(Check).ToArray()));
    }
}
