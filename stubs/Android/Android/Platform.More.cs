// Stand-in for Android: system services and small platform types (network, input method, location, settings, vibration, ringtones, web views, transitions).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Util
{
    public sealed class Size : Java.Lang.Object
    {
        public Size(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public override string ToString() => Width + "x" + Height;
        public override bool Equals(object obj) => obj is Size s && s.Width == Width && s.Height == Height;
        public override int GetHashCode() => Width * 31 + Height;
    }
}

namespace Android.Net
{
    public enum TransportType { Cellular = 0, Wifi = 1, Bluetooth = 2, Ethernet = 3, Vpn = 4, WifiAware = 5 }

    public class Network : Java.Lang.Object { }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(bool connected) { IsConnected = connected; }
        public bool IsConnected { get; }
        public bool IsAvailable => IsConnected;
    }

    public class NetworkCapabilities : Java.Lang.Object
    {
        readonly HashSet<TransportType> transports;
        internal NetworkCapabilities(IEnumerable<TransportType> transports) { this.transports = new HashSet<TransportType>(transports); }
        public bool HasTransport(TransportType transportType) => transports.Contains(transportType);
        /// <summary>
        /// Every capability is reported present, unlike Android, which reports what the network
        /// actually offers; the bandwidths below are fixed figures.
        /// </summary>
        public bool HasCapability(NetCapability capability) => true;
        public int LinkDownstreamBandwidthKbps => HasTransport(TransportType.Cellular) && transports.Count == 1 ? 30000 : 100000;
        public int LinkUpstreamBandwidthKbps => HasTransport(TransportType.Cellular) && transports.Count == 1 ? 10000 : 50000;
    }

    public enum NetCapability { Internet = 12, Validated = 16 }

    /// <summary>The machine's network as Android sees it: connected over Wi-Fi unless the host says otherwise.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();
        ConnectivityManager() { }
        public static ConnectivityManager FromContext(Context context) => Instance;
        /// <summary>The transports of the active network (none: offline). The host may change them.</summary>
        public static List<TransportType> Transports { get; } = new List<TransportType> { TransportType.Wifi };
        public Network ActiveNetwork => Transports.Count > 0 ? new Network() : null;
        public NetworkInfo ActiveNetworkInfo => Transports.Count > 0 ? new NetworkInfo(true) : null;
        public NetworkCapabilities GetNetworkCapabilities(Network network) => network == null ? null : new NetworkCapabilities(Transports);
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        /// <summary>
        /// Follows the active network's transports, so Wi-Fi counts as off when another transport
        /// is active; Android reports the Wi-Fi radio's state regardless of the connection.
        /// </summary>
        public bool IsWifiEnabled => Android.Net.ConnectivityManager.Transports.Contains(Android.Net.TransportType.Wifi);
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }
    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    /// <summary>The soft keyboard: shown for the view asked, hidden on request.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();
        public View ShowingFor { get; private set; }
        public bool IsActive => ShowingFor != null;
        /// <summary>
        /// Also asks focus for the view, which Android's showSoftInput does not do.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags) { ShowingFor = view; view?.RequestFocus(); return true; }
        /// <summary>
        /// The window token is ignored and the keyboard always hides, whereas Android acts only for
        /// the window that has the keyboard.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) { ShowingFor = null; return true; }
        /// <summary>
        /// Does nothing here; Android shows or hides the keyboard.
        /// </summary>
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Accuracy { get; set; }
        public long Time { get; set; }
    }

    public class Address : Java.Lang.Object
    {
        public Address(Java.Util.Locale locale) { Locale = locale; }
        public Java.Util.Locale Locale { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Locality { get; set; }
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
        public string PostalCode { get; set; }
        public string Thoroughfare { get; set; }
        public string SubThoroughfare { get; set; }
        public string FeatureName { get; set; }
        public string AdminArea { get; set; }
        /// <summary>
        /// Fixed here, so an address never has lines; Android keeps the lines set on it.
        /// </summary>
        public int MaxAddressLineIndex => -1;
        public string GetAddressLine(int index) => null;
    }

    /// <summary>Reverse geocoding needs a geocoding server: none answers here, so no address is found.</summary>
    public sealed class Geocoder : Java.Lang.Object
    {
        public Geocoder(Context context) { }
        public Geocoder(Context context, Java.Util.Locale locale) { }
        public static bool IsPresent => false;
        public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults) => new List<Address>();
        public Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults) => Task.FromResult(GetFromLocation(latitude, longitude, maxResults));
        public IList<Address> GetFromLocationName(string locationName, int maxResults) => new List<Address>();
        public Task<IList<Address>> GetFromLocationNameAsync(string locationName, int maxResults) => Task.FromResult(GetFromLocationName(locationName, maxResults));
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        /// <summary>Whether location services are on. The host may set it.</summary>
        public static bool Enabled { get; set; } = true;
        public bool IsLocationEnabled => Enabled;
        /// <summary>
        /// The provider name is ignored: every provider follows the one switch.
        /// </summary>
        public bool IsProviderEnabled(string provider) => Enabled;
    }
}

namespace Android.Provider
{
    public static class DocumentsContract
    {
        public const string ExtraInitialUri = "android.provider.extra.INITIAL_URI";
    }

    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";
        public const string ActionManageAppUseFullScreenIntent = "android.settings.MANAGE_APP_USE_FULL_SCREEN_INTENT";
        public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";
        public const string ExtraChannelId = "android.provider.extra.CHANNEL_ID";

        public static class System
        {
            public const string SoundEffectsEnabled = "sound_effects_enabled";
            static readonly Dictionary<string, int> values = new Dictionary<string, int> { [SoundEffectsEnabled] = 1 };
            public static int GetInt(ContentResolver cr, string name, int def) { lock (values) return values.TryGetValue(name, out var v) ? v : def; }
            /// <summary>
            /// A missing name gives 0 here, unlike Android, which throws SettingNotFoundException
            /// from the overload without a default.
            /// </summary>
            public static int GetInt(ContentResolver cr, string name) => GetInt(cr, name, 0);
            public static bool PutInt(ContentResolver cr, string name, int value) { lock (values) values[name] = value; return true; }
        }

        /// <summary>The device's secure settings; the Android id is made once per device (the run's data folder) and kept.</summary>
        public static class Secure
        {
            public const string AndroidId = "android_id";
            public static string GetString(ContentResolver resolver, string name)
            {
                var prefs = Android.Content.SharedPreferences.Open("settings_secure");
                lock (prefs)
                {
                    var value = prefs.GetString(name, null);
                    if (value == null && name == AndroidId)
                    {
                        value = Guid.NewGuid().ToString("N").Substring(0, 16);
                        prefs.Edit().PutString(name, value).Commit();
                    }
                    return value;
                }
            }
        }
    }
}

namespace Android.OS
{
    public class VibrationEffect : Java.Lang.Object
    {
        public const int EffectClick = 0;
        public const int EffectDoubleClick = 1;
        public const int EffectTick = 2;
        public const int EffectHeavyClick = 5;
        public const int DefaultAmplitude = -1;
        VibrationEffect(long duration, int amplitude, int effect) { Duration = duration; Amplitude = amplitude; Effect = effect; }
        public long Duration { get; }
        public int Amplitude { get; }
        public int Effect { get; }
        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect(milliseconds, amplitude, -1);
        public static VibrationEffect CreatePredefined(int effectId) => new VibrationEffect(0, DefaultAmplitude, effectId);
    }

    /// <summary>The vibrator keeps the effects it was asked to play.</summary>
    public class Vibrator : Java.Lang.Object
    {
        internal static readonly Vibrator Instance = new Vibrator();
        public static Vibrator FromContext(Context context) => Instance;
        public bool HasVibrator => true;
        public bool HasAmplitudeControl => true;
        public List<VibrationEffect> Played { get; } = new List<VibrationEffect>();
        public void Vibrate(VibrationEffect vibe) { lock (Played) Played.Add(vibe); }
        public void Vibrate(long milliseconds) => Vibrate(VibrationEffect.CreateOneShot(milliseconds, VibrationEffect.DefaultAmplitude));
        /// <summary>
        /// Does nothing, and Played is never cleared; Android stops the vibration.
        /// </summary>
        public void Cancel() { }
    }

    public static class SystemClock
    {
        public static long ElapsedRealtime() => Environment.TickCount64;
        /// <summary>
        /// Counted from the loop clock's start, not from boot as on Android.
        /// </summary>
        public static long UptimeMillis() => Looper.UptimeMillis;
        public static void Sleep(long ms) => System.Threading.Thread.Sleep((int)ms);
    }

    public enum ThreadPriority { Default = 0, Background = 10, Foreground = -2, Display = -4, UrgentDisplay = -8, Audio = -16, UrgentAudio = -19 }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;
        public static int MyTid() => Environment.CurrentManagedThreadId;
        /// <summary>
        /// Ignored here, as is KillProcess below; Android changes the thread's priority and ends
        /// the process.
        /// </summary>
        public static void SetThreadPriority(ThreadPriority priority) { }
        public static void KillProcess(int pid) { }
    }

    public class PowerManager : Java.Lang.Object
    {
        public bool IsInteractive => true;
        public bool IsIgnoringBatteryOptimizations(string packageName) => false;
    }
}

namespace Android.Media
{
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }

    public static class RingtoneManager
    {
        /// <summary>
        /// Builds the URI from the type's lower-cased name, so Notification gives a path ending in
        /// notification where Android's settings key is notification_sound, and Alarm ends in alarm
        /// where Android uses alarm_alert; Android's actual default is also the chosen sound's own
        /// URI, not a settings one.
        /// </summary>
        public static Android.Net.Uri GetActualDefaultRingtoneUri(Context context, RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant());
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => GetActualDefaultRingtoneUri(null, type);
    }
}

namespace Android.Speech
{
    public static class RecognizerIntent
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
    }
}

namespace Android.Webkit
{
    using System.Linq;
    using System.Text.RegularExpressions;

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public int TextZoom { get; set; } = 100;
        public string DefaultTextEncodingName { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public interface IWebResourceRequest : IJavaObject { Android.Net.Uri Url { get; } }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
    }

    /// <summary>A web view that keeps the page it is given (no page is rendered); loading finishes on the main loop.</summary>
    public class WebView : Android.Widget.AbsoluteLayout
    {
        WebViewClient client;
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Data { get; private set; }
        /// <summary>Height of the shown page: the view's measured height once a page is loaded, 0 before.</summary>
        public int ContentHeight => Url == null ? 0 : MeasuredHeight;
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public bool ScrollbarFadingEnabled { get; set; } = true;
        public void SetWebViewClient(WebViewClient client) => this.client = client;
        public WebViewClient WebViewClient => client;
        /// <summary>
        /// Ignored, so OnProgressChanged is never called, unlike Android.
        /// </summary>
        public void SetWebChromeClient(WebChromeClient client) { }
        public void LoadUrl(string url) { Url = url; Loaded(); }
        public void LoadData(string data, string mimeType, string encoding) { Data = data; Url = "about:blank"; Loaded(); }
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { Data = data; Url = baseUrl; Loaded(); }
        void Loaded() { var url = Url; RequestLayout(); Post(() => { client?.OnPageStarted(this, url, null); client?.OnPageFinished(this, url); }); }

        /// <summary>As wide as it is given (its text's width when unlimited) and as high as the page's text, capped by an
        /// at-most height: the text of the loaded data, a line per break or block, each wrapped at the width; a line is the
        /// font size (16 dp, by the text zoom) and a fifth high, a character about half the font size wide, as a TextView measures.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var html = Regex.Replace(Data ?? "", @"<(style|script|head)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<br\b[^>]*>|</?(p|div|h[1-6]|li|ul|ol|tr|table|blockquote)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            var lines = System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", "")).Split('\n')
                .Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0).ToList();
            float size = 16f * Resources.DisplayMetrics.Density * Settings.TextZoom / 100f, charWidth = size * 0.55f;
            int textWidth = (int)(lines.Select(l => l.Length).DefaultIfEmpty(0).Max() * charWidth);
            int width = MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified ? textWidth + PaddingLeft + PaddingRight : MeasureSpec.GetSize(widthMeasureSpec);
            int perLine = Math.Max(1, (int)((width - PaddingLeft - PaddingRight) / charWidth));
            int height = (int)(lines.Sum(l => (l.Length + perLine - 1) / perLine) * size * 1.2f) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(width, ResolveSize(height, heightMeasureSpec));
        }
        /// <summary>What following a link in the page does: the client decides, else the view loads it.</summary>
        public void FollowLink(string url) { if (client == null || !client.ShouldOverrideUrlLoading(this, url)) LoadUrl(url); }
        public void Reload() => Loaded();
        /// <summary>
        /// Paging and history do nothing here: no page is rendered and none is kept.
        /// </summary>
        public bool PageDown(bool bottom) => false;
        public bool PageUp(bool top) => false;
        public bool CanGoBack() => false;
        public void StopLoading() { }
        public void Destroy() { }
        /// <summary>
        /// Calls back at once with null without running the script; Android runs it and passes its
        /// JSON result later.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => resultCallback?.OnReceiveValue(null);
        /// <summary>
        /// Ignored here; Android exposes the object to the page's scripts.
        /// </summary>
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) { }
    }

    public interface IValueCallback : IJavaObject { void OnReceiveValue(Java.Lang.Object value); }
}

namespace Android.Widget
{
    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context) { }
        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AbsoluteLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AbsoluteLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Android.Widget.Inline
{
    public sealed class InlinePresentationSpec : Java.Lang.Object
    {
        public InlinePresentationSpec(Android.Util.Size minSize, Android.Util.Size maxSize) { MinSize = minSize; MaxSize = maxSize; }
        public Android.Util.Size MinSize { get; }
        public Android.Util.Size MaxSize { get; }
    }
}

namespace Android.Transitions
{
    public class TransitionValues : Java.Lang.Object
    {
        public TransitionValues() { }
        public TransitionValues(View view) { View = view; }
        public View View { get; set; }
        public IDictionary Values { get; } = new Hashtable();
    }

    /// <summary>A transition: keeps its settings; changes it covers happen at once (nothing is animated frame by frame).</summary>
    public class Transition : Java.Lang.Object
    {
        readonly List<View> excludedChildren = new List<View>();
        public Transition() { }
        protected Transition(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public long Duration { get; private set; } = -1;
        public Android.Animation.ITimeInterpolator Interpolator { get; private set; }
        public virtual Transition SetDuration(long duration) { Duration = duration; return this; }
        public virtual Transition SetInterpolator(Android.Animation.ITimeInterpolator interpolator) { Interpolator = interpolator; return this; }
        /// <summary>
        /// The start delay is dropped and AddTarget below is ignored; captures cover every child.
        /// </summary>
        public virtual Transition SetStartDelay(long startDelay) => this;
        /// <summary>
        /// Exclusions are recorded but never consulted, so TransitionManager still captures
        /// excluded children.
        /// </summary>
        public virtual Transition ExcludeChildren(View target, bool exclude) { if (exclude) excludedChildren.Add(target); else excludedChildren.Remove(target); return this; }
        public virtual Transition ExcludeTarget(View target, bool exclude) => ExcludeChildren(target, exclude);
        public virtual Transition AddTarget(View target) => this;
        public virtual void CaptureStartValues(TransitionValues transitionValues) { }
        public virtual void CaptureEndValues(TransitionValues transitionValues) { }
        public virtual Android.Animation.Animator CreateAnimator(ViewGroup sceneRoot, TransitionValues startValues, TransitionValues endValues) => null;
    }

    public abstract class Visibility : Transition
    {
        protected Visibility() { }
        protected Visibility(Context context, IAttributeSet attrs) { }
        protected Visibility(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>The animator for a view that appears: none here (the view shows at once).</summary>
        public virtual Android.Animation.Animator OnAppear(ViewGroup sceneRoot, View view, TransitionValues startValues, TransitionValues endValues) => null;
        public virtual Android.Animation.Animator OnDisappear(ViewGroup sceneRoot, View view, TransitionValues startValues, TransitionValues endValues) => null;
    }

    public class Fade : Visibility
    {
        public const int In = 1;
        public const int Out = 2;
        public Fade() { }
        /// <summary>
        /// The fading mode is ignored here.
        /// </summary>
        public Fade(int fadingMode) { }
    }

    public class Slide : Visibility
    {
        public Slide() { }
        public Slide(GravityFlags slideEdge) { SlideEdge = slideEdge; }
        public Slide(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected Slide(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public GravityFlags SlideEdge { get; set; } = GravityFlags.Bottom;
    }

    public class ChangeBounds : Transition
    {
        public ChangeBounds() { }
        protected ChangeBounds(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public override void CaptureStartValues(TransitionValues values) => Capture(values);
        public override void CaptureEndValues(TransitionValues values) => Capture(values);
        static void Capture(TransitionValues values)
        {
            var v = values.View;
            if (v == null) return;
            values.Values["android:changeBounds:bounds"] = new Android.Graphics.Rect(v.Left, v.Top, v.Right, v.Bottom);
            values.Values["android:changeBounds:parent"] = v.Parent as Java.Lang.Object;
        }
    }

    public class TransitionSet : Transition
    {
        public const int OrderingTogether = 0;
        public const int OrderingSequential = 1;
        public List<Transition> Transitions { get; } = new List<Transition>();
        public TransitionSet AddTransition(Transition transition) { Transitions.Add(transition); return this; }
        /// <summary>
        /// Ordering is ignored; nor does the set pass captures or animators on to its transitions,
        /// so a set animates nothing here, unlike Android.
        /// </summary>
        public TransitionSet SetOrdering(int ordering) => this;
        public override Transition SetDuration(long duration) { foreach (var t in Transitions) t.SetDuration(duration); return base.SetDuration(duration); }
    }

    public static class TransitionManager
    {
        /// <summary>Runs the transition's capture of the scene root's children now (end values are captured on the next main-loop turn).</summary>
        public static void BeginDelayedTransition(ViewGroup sceneRoot) => BeginDelayedTransition(sceneRoot, new ChangeBounds());
        public static void BeginDelayedTransition(ViewGroup sceneRoot, Transition transition)
        {
            if (sceneRoot == null || transition == null) return;
            var starts = new List<TransitionValues>();
            // Only direct children of the root are captured, unlike Android, which captures the
            // whole tree below it.
            for (int i = 0; i < sceneRoot.ChildCount; i++)
            {
                var s = new TransitionValues(sceneRoot.GetChildAt(i));
                transition.CaptureStartValues(s);
                starts.Add(s);
            }
            sceneRoot.Post(() =>
            {
                foreach (var s in starts)
                {
                    var e = new TransitionValues(s.View);
                    transition.CaptureEndValues(e);
                    transition.CreateAnimator(sceneRoot, s, e)?.Start();
                }
            });
        }
        /// <summary>
        /// Does nothing; Android ends running transitions at once.
        /// </summary>
        public static void EndTransitions(ViewGroup sceneRoot) { }
    }
}
