// Stand-in for Android: Android.Content (Context, ContextWrapper, Intent, ComponentName, shared preferences).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0, Append = 32768, WorldReadable = 1, WorldWriteable = 2, MultiProcess = 4 }

    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string AudioService = "audio";
        public const string BluetoothService = "bluetooth";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string TelecomService = "telecom";
        public const string TelephonyService = "phone";
        public const string LayoutInflaterService = "layout_inflater";
        public const string WindowService = "window";
        public const string LocationService = "location";
        public const string ConnectivityService = "connectivity";
        public const string VibratorService = "vibrator";
        public const string PowerService = "power";
        public const string AlarmService = "alarm";
        public const string ClipboardService = "clipboard";
        public const string KeyguardService = "keyguard";

        /// <summary>The folder of this run that holds the app's files, cache and preferences. The host may set it before the app starts.</summary>
        public static string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "android-run-" + Environment.ProcessId);

        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        protected Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual Context ApplicationContext => Application.Current;
        public virtual Looper MainLooper => Looper.MainLooper;
        static string packageName;
        /// <summary>The package of the app's AndroidManifest.xml (the entry assembly's name if no manifest is embedded).</summary>
        public virtual string PackageName => (packageName ??= Res.ResourceTable.ManifestPackage) ?? System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name?.ToLowerInvariant() ?? "app";
        public virtual Resources Resources => Resources.Instance;
        /// <summary>
        /// A new theme on each read in this stub; Android returns the same theme object for a
        /// context, so changes made through it stick.
        /// </summary>
        public virtual Resources.Theme Theme => Resources.NewTheme();
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual Android.Content.PM.PackageManager PackageManager => Android.Content.PM.PackageManager.Instance;
        public virtual Android.Content.PM.ApplicationInfo ApplicationInfo => new Android.Content.PM.ApplicationInfo { PackageName = PackageName, DataDir = DataDirectory };
        public virtual Android.Content.Res.AssetManager Assets => Android.Content.Res.AssetManager.Instance;

        static Java.IO.File Dir(string name)
        {
            var path = Path.Combine(DataDirectory, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
        public virtual Java.IO.File FilesDir => Dir("files");
        public virtual Java.IO.File CacheDir => Dir("cache");
        public virtual Java.IO.File DataDir => Dir("");
        public virtual Java.IO.File GetExternalFilesDir(string type) => Dir(type == null ? "external" : Path.Combine("external", type));
        public virtual Java.IO.File ExternalCacheDir => Dir("external-cache");
        public virtual Java.IO.File GetDir(string name, FileCreationMode mode) => Dir("app_" + name);
        public virtual Java.IO.File GetDatabasePath(string name) => new Java.IO.File(Path.Combine(Dir("databases").AbsolutePath, name));

        /// <summary>
        /// The mode is ignored; Android throws a SecurityException for the world-readable and
        /// world-writeable modes from API level 24.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService) return LayoutInflater.From(this);
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                    services[name] = service = SystemServices.Create(name, this);
                return service;
            }
        }

        public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(this, intent, -1, null);
        public virtual void StartActivity(Intent intent, Bundle options) => ActivityThread.StartActivity(this, intent, -1, options);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual ComponentName StartService(Intent service) => ActivityThread.StartService(this, service);
        public virtual ComponentName StartForegroundService(Intent service) => ActivityThread.StartService(this, service);
        public virtual bool StopService(Intent name) => ActivityThread.StopService(this, name);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Broadcasts.Register(this, receiver, filter);
        /// <summary>
        /// The flags are ignored; on Android they say whether other apps may send to the receiver.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags) => Broadcasts.Register(this, receiver, filter);
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Broadcasts.Unregister(receiver);
        public virtual void SendBroadcast(Intent intent) => Broadcasts.Send(intent);
        public virtual Android.Content.PM.Permission CheckSelfPermission(string permission) => ActivityThread.Check(permission);
        public Android.Content.PM.Permission CheckCallingOrSelfPermission(string permission) => ActivityThread.Check(permission);

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        /// <summary>
        /// Returns plain text; Android's GetText keeps the styling of styled string resources.
        /// </summary>
        public Java.Lang.ICharSequence GetText(int resId) => new Java.Lang.String(Resources.GetString(resId));
        public Android.Graphics.Color GetColor(int resId) => Resources.GetColor(resId, null);
        public Android.Graphics.Drawables.Drawable GetDrawable(int resId) => Resources.GetDrawable(resId, null);
        public TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => new TypedArray(this, set, attrs);
        /// <summary>
        /// defStyleAttr is ignored; Android uses it to find a default style in the theme.
        /// </summary>
        public TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(this, set, attrs, defStyleRes);
        public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(this, null, attrs);
        /// <summary>
        /// resId is ignored; Android takes the attribute values from that style resource.
        /// </summary>
        public TypedArray ObtainStyledAttributes(int resId, int[] attrs) => new TypedArray(this, null, attrs);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        public ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Context BaseContext { get; private set; }
        /// <summary>
        /// Android throws if a base context is already set, and ContextWrapper forwards its calls
        /// to that context; in this stub it is only stored, and a second call replaces it.
        /// </summary>
        protected virtual void AttachBaseContext(Context @base) { BaseContext = @base; }
        internal void Attach(Context @base) => AttachBaseContext(@base);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    public interface ISharedPreferences : IJavaObject
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        bool GetBoolean(string key, bool defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
        ISharedPreferencesEditor Edit();
    }

    /// <summary>Preferences kept in memory for the run and written to a file in the run folder.</summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly string file;

        /// <summary>
        /// Values start empty each run: Save writes the file but nothing in this stub reads it
        /// back, while Android loads an existing preferences file, which it keeps as XML.
        /// </summary>
        SharedPreferences(string name) { file = Path.Combine(Context.DataDirectory, "shared_prefs", name + ".txt"); }

        internal static SharedPreferences Open(string name)
        {
            lock (open)
            {
                if (!open.TryGetValue(name ?? "", out var prefs)) open[name ?? ""] = prefs = new SharedPreferences(name ?? "default");
                return prefs;
            }
        }

        /// <summary>
        /// A stored value of another type gives the default; Android throws ClassCastException.
        /// </summary>
        T Read<T>(string key, T defValue) { lock (values) return values.TryGetValue(key, out var v) && v is T t ? t : defValue; }
        public IDictionary<string, object> All { get { lock (values) return new Dictionary<string, object>(values); } }
        public bool Contains(string key) { lock (values) return values.ContainsKey(key); }
        public string GetString(string key, string defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public long GetLong(string key, long defValue) => Read(key, defValue);
        public float GetFloat(string key, float defValue) => Read(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Read(key, defValues);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            lock (values) File.WriteAllLines(file, values.Select(kv => kv.Key + "=" + (kv.Value is ICollection<string> set ? string.Join(",", set) : Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            readonly HashSet<string> removed = new HashSet<string>();
            bool clear;
            public Editor(SharedPreferences prefs) { this.prefs = prefs; }
            ISharedPreferencesEditor Put(string key, object value) { changes[key] = value; removed.Remove(key); return this; }
            public ISharedPreferencesEditor PutString(string key, string value) => value == null ? Remove(key) : Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => values == null ? Remove(key) : Put(key, new HashSet<string>(values));
            public ISharedPreferencesEditor Remove(string key) { removed.Add(key); changes.Remove(key); return this; }
            public ISharedPreferencesEditor Clear() { clear = true; return this; }
            public bool Commit()
            {
                lock (prefs.values)
                {
                    if (clear) prefs.values.Clear();
                    foreach (var key in removed) prefs.values.Remove(key);
                    foreach (var kv in changes) prefs.values[kv.Key] = kv.Value;
                }
                changes.Clear(); removed.Clear(); clear = false;
                prefs.Save();
                return true;
            }
            /// <summary>
            /// Writes the file synchronously, like Commit; Android's Apply changes memory at once
            /// and writes in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public ComponentName(Context context, Type type) { PackageName = context?.PackageName; ClassName = type.FullName; Type = type; }
        public ComponentName(Context context, Java.Lang.Class cls) : this(context, cls.Type) { }
        public ComponentName(Context context, string cls) : this(context?.PackageName, cls) { }
        public string PackageName { get; }
        public string ClassName { get; }
        /// <summary>
        /// The full name in this stub; Android shortens it to start with a dot when it begins with
        /// the package name.
        /// </summary>
        public string ShortClassName => ClassName;
        internal Type Type { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000, SingleTop = 0x20000000, NewTask = 0x10000000, MultipleTask = 0x08000000, ClearTop = 0x04000000,
        ForwardResult = 0x02000000, PreviousIsTop = 0x01000000, ExcludeFromRecents = 0x00800000, BroughtToFront = 0x00400000,
        ResetTaskIfNeeded = 0x00200000, LaunchedFromHistory = 0x00100000, ClearWhenTaskReset = 0x00080000, NewDocument = 0x00080000,
        NoUserAction = 0x00040000, ReorderToFront = 0x00020000, NoAnimation = 0x00010000, ClearTask = 0x00008000, TaskOnHome = 0x00004000,
        GrantReadUriPermission = 1, GrantWriteUriPermission = 2
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionOpenDocumentTree = "android.intent.action.OPEN_DOCUMENT_TREE";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly HashSet<string> categories = new HashSet<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); }
        public Intent(Context packageContext, Java.Lang.Class cls) : this(packageContext, cls.Type) { }
        public Intent(Intent other)
        {
            // Package and ClipData are not copied, unlike Android's copy constructor.
            Action = other.Action; Data = other.Data; Component = other.Component; Flags = other.Flags; Type = other.Type;
            if (other.extras != null) extras = new Bundle(other.extras);
            categories.UnionWith(other.categories);
        }
        public Intent(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        Bundle extras;
        /// <summary>A copy of the extras, as Android returns it: changing it leaves the intent's own extras as they are (RemoveExtra changes them).</summary>
        public Bundle Extras => extras == null ? null : new Bundle(extras);
        /// <summary>
        /// An empty, live set in this stub when nothing was added; Android returns null then.
        /// </summary>
        public ICollection<string> Categories => categories;
        public string Package { get; set; }
        public ClipData ClipData { get; set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetPackage(string package) { Package = package; return this; }
        public Intent SetComponent(ComponentName component) { Component = component; return this; }
        public Intent SetClass(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); return this; }
        public Intent SetClass(Context packageContext, Java.Lang.Class cls) => SetClass(packageContext, cls.Type);
        public Intent SetClassName(Context packageContext, string className) { Component = new ComponentName(packageContext?.PackageName, className); return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { categories.Add(category); return this; }
        public bool HasCategory(string category) => categories.Contains(category);
        /// <summary>
        /// Never checks for a handler: gives the component or, for an action, a name whose class is
        /// the action; Android returns null when no activity resolves.
        /// </summary>
        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm) => Component ?? (Action != null ? new ComponentName((string)null, Action) : null);

        Bundle Put() => extras ??= new Bundle();
        public Intent PutExtra(string name, string value) { Put().PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { Put().PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { Put().PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Put().PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, double value) { Put().PutDouble(name, value); return this; }
        public Intent PutExtra(string name, float value) { Put().PutFloat(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Put().PutParcelable(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { Put().PutBundle(name, value); return this; }
        /// <summary>
        /// Stored as a string list, so GetStringArrayListExtra reads it back; Android keeps it as a
        /// string array for GetStringArrayExtra.
        /// </summary>
        public Intent PutExtra(string name, string[] value) { Put().PutStringArrayList(name, value); return this; }
        public Intent PutExtras(Bundle extras) { Put().PutAll(extras); return this; }
        public Intent PutStringArrayListExtra(string name, IList<string> value) { Put().PutStringArrayList(name, value); return this; }
        /// <summary>
        /// The list is dropped and null is stored under the name; Android keeps the parcelables.
        /// </summary>
        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) { Put().PutStringArrayList(name, null); return this; }

        public bool HasExtra(string name) => extras?.ContainsKey(name) == true;
        public string GetStringExtra(string name) => extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => extras == null ? defaultValue : extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras == null ? defaultValue : extras.GetBoolean(name, defaultValue);
        public Bundle GetBundleExtra(string name) => extras?.GetBundle(name);
        public Java.Lang.Object GetParcelableExtra(string name) => extras?.GetParcelable(name);
        public IList<string> GetStringArrayListExtra(string name) => extras?.GetStringArrayList(name);
        public void RemoveExtra(string name) => extras?.Remove(name);

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
    }

    public class ClipData : Java.Lang.Object
    {
        public ClipData(string label, string text) { Label = label; Text = text; }
        public string Label { get; }
        public string Text { get; }
        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException() { }
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();
        /// <summary>
        /// Opens the URI's path as a local file whatever its scheme; Android resolves content URIs
        /// through their providers.
        /// </summary>
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);
        public Stream OpenOutputStream(Android.Net.Uri uri) => File.Create(uri.Path);
    }
}
