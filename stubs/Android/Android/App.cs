// Stand-in for Android: Android.App (Application, Activity and their lifecycle, the manifest attributes).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string TaskAffinity { get; set; }
        public string ParentActivity { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public bool ResizeableActivity { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool ShowWhenLocked { get; set; }
        public bool TurnScreenOn { get; set; }
        public bool FinishOnTaskLaunch { get; set; }
        public bool ClearTaskOnLaunch { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
        public bool LargeHeap { get; set; }
        public bool SupportsRtl { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool UsesCleartextTraffic { get; set; }
        public string NetworkSecurityConfig { get; set; }
        public Type BackupAgent { get; set; }
    }

    public class Application : ContextWrapper
    {
        static Application current;
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }

        public Application() { current ??= this; }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { current ??= this; }

        internal static Application Current => current ??= new Application();

        /// <summary>The application context (as Android's <c>Application.Context</c>).</summary>
        public static Context Context => Current;

        public override Context ApplicationContext => this;

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (callbacks) callbacks.Add(callback); }
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (callbacks) callbacks.Remove(callback); }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] list;
            lock (callbacks) list = callbacks.ToArray();
            foreach (var c in list) call(c);
        }

        /// <summary>Host: starts the assembly's <c>[Application]</c> class (a plain Application if it has none), as <see cref="Start(Type)"/>.</summary>
        public static Application Start(System.Reflection.Assembly assembly) =>
            Start(System.Linq.Enumerable.FirstOrDefault(assembly.GetTypes(), t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract && System.Reflection.CustomAttributeExtensions.GetCustomAttribute<ApplicationAttribute>(t) != null) ?? typeof(Application));

        /// <summary>Host: creates the application class (through its (IntPtr, JniHandleOwnership) or parameterless constructor), makes it the application context and calls OnCreate.</summary>
        public static Application Start(Type applicationType)
        {
            Looper.PrepareMainLooper();
            // As the runtime does when the process starts: .NET's culture is the device's locale.
            var culture = System.Globalization.CultureInfo.GetCultureInfo(Java.Util.Locale.Default.ToLanguageTag());
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CurrentUICulture = culture;
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
            var app = (Application)ActivityThread.Create(applicationType);
            current = app;
            app.OnCreate();
            return app;
        }
    }

    public enum TrimMemory { Complete = 80, Moderate = 60, Background = 40, UiHidden = 20, RunningCritical = 15, RunningLow = 10, RunningModerate = 5 }

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Activity : Android.Views.ContextThemeWrapper
    {
        internal enum State { Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed }
        internal State state;
        internal Activity caller;
        internal int requestCode = -1;
        internal Result resultCode = Result.Canceled;
        internal Intent resultData;
        Window window;
        FragmentManager fragmentManager;
        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);

        public Activity() { }
        public Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Intent Intent { get; set; }
        public Application Application { get; internal set; }
        public override Context ApplicationContext => Application ?? base.ApplicationContext;
        public Window Window => window ??= new Window(this);
        public IWindowManager WindowManager => Window.WindowManager;
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public MenuInflater MenuInflater => new MenuInflater(this);
        public virtual bool IsFinishing { get; private set; }
        public bool IsDestroyed => state == State.Destroyed;
        /// <summary>
        /// True exactly while resumed in this stub; in Android, focus follows the window, so a
        /// dialog over a resumed activity takes it away.
        /// </summary>
        public bool HasWindowFocus => state == State.Resumed;
        public View CurrentFocus => Window.CurrentFocus;
        public Activity Parent => null;
        public string Title { get; set; }
        public ScreenOrientation RequestedOrientation { get; set; }
        public Activity CallingActivity => caller;
        public bool IsTaskRoot => ActivityThread.Activities.Count > 0 && ActivityThread.Activities[0] == this;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        /// <summary>
        /// Finishes at once in this stub; Android's default first pops the fragment back stack and
        /// finishes only if nothing was popped.
        /// </summary>
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnUserInteraction() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { if (keyCode == Keycode.Back) { OnBackPressed(); return true; } return false; }
        public virtual bool DispatchTouchEvent(MotionEvent ev) => Window.DecorView.DispatchTouchEvent(ev);

        internal void PerformCreate(Bundle b) { OnCreate(b); state = State.Created; Application?.Dispatch(c => c.OnActivityCreated(this, b)); OnPostCreate(b); }
        internal void PerformStart() { OnStart(); state = State.Started; fragmentManager?.Dispatch(); Application?.Dispatch(c => c.OnActivityStarted(this)); }
        internal void PerformRestart() { OnRestart(); PerformStart(); }
        internal void PerformResume() { Window.ScheduleTraversal(); OnResume(); state = State.Resumed; fragmentManager?.Dispatch(); Application?.Dispatch(c => c.OnActivityResumed(this)); OnPostResume(); OnWindowFocusChanged(true); }
        internal void PerformPause() { OnPause(); state = State.Paused; fragmentManager?.Dispatch(); Application?.Dispatch(c => c.OnActivityPaused(this)); }
        internal void PerformStop() { OnStop(); state = State.Stopped; fragmentManager?.Dispatch(); Application?.Dispatch(c => c.OnActivityStopped(this)); }
        internal void PerformDestroy() { OnDestroy(); state = State.Destroyed; fragmentManager?.Dispatch(); Application?.Dispatch(c => c.OnActivityDestroyed(this)); }
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformActivityResult(int code, Result result, Intent data) => OnActivityResult(code, result, data);

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);
        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; Window.SetContentView(view); }
        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; Window.AddContentView(view); }
        public virtual View FindViewById(int id) => Window.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public virtual void Finish() { if (IsFinishing) return; IsFinishing = true; ActivityThread.Finish(this); }
        /// <summary>
        /// Finishes every activity the host tracks, whatever their affinity; Android finishes only
        /// this one and those below it in its task that share its affinity.
        /// </summary>
        public void FinishAffinity() { foreach (var a in ActivityThread.Activities) a.Finish(); }
        /// <summary>
        /// Finishes only this activity; Android finishes every activity in the task and removes the
        /// task.
        /// </summary>
        public void FinishAndRemoveTask() => Finish();
        /// <summary>
        /// Does nothing in this stub; Android destroys this activity and creates a new instance of
        /// it.
        /// </summary>
        public void Recreate() { }
        public void SetResult(Result resultCode) { this.resultCode = resultCode; }
        public void SetResult(Result resultCode, Intent data) { this.resultCode = resultCode; resultData = data; }
        public void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.StartActivity(this, intent, requestCode, null);
        public void StartActivityForResult(Type type, int requestCode) => StartActivityForResult(new Intent(this, type), requestCode);
        public void RunOnUiThread(Action action) { if (Looper.IsMainThread) action(); else new Handler(Looper.MainLooper).Post(action); }
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        public void RequestPermissions(string[] permissions, int requestCode) => ActivityThread.RequestPermissions(this, permissions, requestCode);
        /// <summary>
        /// Always false in this stub; Android answers true after the user has denied the permission
        /// without choosing not to be asked again.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;
        /// <summary>
        /// Pauses and stops only this activity and returns true whatever nonRoot is; Android moves
        /// the whole task back, and with nonRoot false does so only from the task's root activity,
        /// returning false otherwise.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) { PerformPause(); PerformStop(); return true; }
        /// <summary>
        /// Does nothing in this stub; Android rebuilds the menu, calling OnCreateOptionsMenu again.
        /// </summary>
        public void InvalidateOptionsMenu() { }
        /// <summary>
        /// Always true, without any check; Android returns whether the feature is supported and
        /// throws if content has already been added.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
    }
}
