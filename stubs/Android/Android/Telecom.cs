// Stand-in for Android: Android.Telecom (self-managed calls: the phone account registry and connections keep their state) and the phone state listener.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Telecom
{
    [Flags]
    public enum VideoProfileState { AudioOnly = 0, TxEnabled = 1, RxEnabled = 2, Bidirectional = 3, Paused = 4 }

    public enum Presentation { Allowed = 1, Restricted = 2, Unknown = 3, Payphone = 4 }
    [Flags]
    public enum ConnectionProperties { None = 0, SelfManaged = 128 }
    [Flags]
    public enum ConnectionCapabilities { Hold = 1, SupportHold = 2, Mute = 64 }
    public enum ConnectionState { Initializing = 0, New = 1, Ringing = 2, Dialing = 3, Active = 4, Holding = 5, Disconnected = 6 }
    [Flags]
    public enum CallAudioRoute { Earpiece = 1, Bluetooth = 2, WiredHeadset = 4, Speaker = 8, WiredOrEarpiece = 5 }
    public enum Causes { Unknown = 0, Error = 1, Local = 2, Remote = 3, Canceled = 4, Missed = 5, Rejected = 6, Busy = 7, Restricted = 8, Other = 9 }

    public sealed class DisconnectCause : Java.Lang.Object, IParcelable
    {
        public DisconnectCause(Causes code) { Code = code; }
        public DisconnectCause(Causes code, string reason) { Code = code; Reason = reason; }
        public Causes Code { get; }
        public string Reason { get; }
    }

    public sealed class CallAudioState : Java.Lang.Object, IParcelable
    {
        public CallAudioState(bool muted, CallAudioRoute route, CallAudioRoute supportedRouteMask) { IsMuted = muted; Route = route; SupportedRouteMask = supportedRouteMask; }
        public bool IsMuted { get; }
        public CallAudioRoute Route { get; }
        public CallAudioRoute SupportedRouteMask { get; }
        public override string ToString() => $"[AudioState isMuted: {IsMuted}, route: {Route}, supportedRouteMask: {SupportedRouteMask}]";
    }

    public sealed class PhoneAccountHandle : Java.Lang.Object, IParcelable
    {
        public PhoneAccountHandle(ComponentName componentName, string id) { ComponentName = componentName; Id = id; }
        public ComponentName ComponentName { get; }
        public string Id { get; }
        /// <summary>
        /// The real handle also compares the component's package and the user. Here only Id and the
        /// class name count, so handles from two packages with the same class name and id are
        /// equal.
        /// </summary>
        public override bool Equals(object obj) => obj is PhoneAccountHandle h && h.Id == Id && h.ComponentName?.ClassName == ComponentName?.ClassName;
        public override int GetHashCode() => (Id ?? "").GetHashCode();
    }

    public sealed class PhoneAccount : Java.Lang.Object, IParcelable
    {
        public const string SchemeSip = "sip";
        public const string SchemeTel = "tel";
        public const int CapabilitySelfManaged = 2048;
        PhoneAccount() { }
        public PhoneAccountHandle AccountHandle { get; private set; }
        public string Label { get; private set; }
        public int Capabilities { get; private set; }
        /// <summary>
        /// Always true here, while a real account is enabled only once the user or system enables
        /// it.
        /// </summary>
        public bool IsEnabled => true;
        public bool HasCapabilities(int capability) => (Capabilities & capability) == capability;

        public sealed class Builder : Java.Lang.Object
        {
            readonly PhoneAccount account = new PhoneAccount();
            public Builder(PhoneAccountHandle accountHandle, string label) { account.AccountHandle = accountHandle; account.Label = label; }
            public Builder SetCapabilities(int capabilities) { account.Capabilities = capabilities; return this; }
            /// <summary>
            /// The scheme is dropped, unlike the real builder, which records it on the account.
            /// </summary>
            public Builder AddSupportedUriScheme(string uriScheme) => this;
            public PhoneAccount Build() => account;
        }
    }

    public sealed class ConnectionRequest : Java.Lang.Object, IParcelable
    {
        public ConnectionRequest(PhoneAccountHandle accountHandle, Android.Net.Uri handle, Bundle extras) { AccountHandle = accountHandle; Address = handle; Extras = extras; }
        public PhoneAccountHandle AccountHandle { get; }
        public Android.Net.Uri Address { get; }
        public Bundle Extras { get; }
    }

    public abstract class Connection : Java.Lang.Object
    {
        protected Connection() { }
        protected Connection(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ConnectionState State { get; private set; } = ConnectionState.Initializing;
        public ConnectionProperties ConnectionProperties { get; set; }
        public ConnectionCapabilities ConnectionCapabilities { get; set; }
        public bool AudioModeIsVoip { get; set; }
        public Android.Net.Uri Address { get; private set; }
        public string CallerDisplayName { get; private set; }
        public DisconnectCause DisconnectCause { get; private set; }
        public CallAudioState CallAudioState { get; private set; } = new CallAudioState(false, CallAudioRoute.Earpiece, CallAudioRoute.Earpiece | CallAudioRoute.Speaker);
        public Bundle Extras { get; set; }
        public void SetAddress(Android.Net.Uri address, Presentation presentation) => Address = address;
        public void SetCallerDisplayName(string callerDisplayName, Presentation presentation) => CallerDisplayName = callerDisplayName;
        /// <summary>
        /// None of these state setters call OnStateChanged, while the real Connection calls it each
        /// time its state changes.
        /// </summary>
        public void SetInitializing() => State = ConnectionState.Initializing;
        public void SetInitialized() => State = ConnectionState.New;
        public void SetRinging() => State = ConnectionState.Ringing;
        public void SetDialing() => State = ConnectionState.Dialing;
        public void SetActive() => State = ConnectionState.Active;
        public void SetOnHold() => State = ConnectionState.Holding;
        public void SetDisconnected(DisconnectCause disconnectCause) { DisconnectCause = disconnectCause; State = ConnectionState.Disconnected; }
        /// <summary>
        /// Empty here, while the real call removes the connection from its service.
        /// </summary>
        public void Destroy() { }
        public void SetAudioRoute(CallAudioRoute route)
        {
            // The new route takes effect at once and OnCallAudioStateChanged runs synchronously,
            // also adding the route to the supported mask. On Android the route request goes
            // through the system, and the callback comes later.
            CallAudioState = new CallAudioState(CallAudioState.IsMuted, route, CallAudioState.SupportedRouteMask | route);
            OnCallAudioStateChanged(CallAudioState);
        }
        public virtual void OnCallAudioStateChanged(CallAudioState state) { }
        public virtual void OnAnswer() { }
        public virtual void OnAnswer(int videoState) => OnAnswer();
        public virtual void OnReject() { }
        public virtual void OnDisconnect() { }
        public virtual void OnAbort() { }
        public virtual void OnHold() { }
        public virtual void OnUnhold() { }
        public virtual void OnShowIncomingCallUi() { }
        public virtual void OnStateChanged(ConnectionState state) { }
    }

    public abstract class ConnectionService : Android.App.Service
    {
        protected ConnectionService() { }
        protected ConnectionService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public override IBinder OnBind(Intent intent) => new Binder();
        public virtual Connection OnCreateIncomingConnection(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request) => null;
        public virtual void OnCreateIncomingConnectionFailed(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request) { }
        public virtual Connection OnCreateOutgoingConnection(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request) => null;
        public virtual void OnCreateOutgoingConnectionFailed(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request) { }
    }

    /// <summary>Telecom: keeps the registered phone accounts; an incoming call is handed to the account's connection service on the main loop.</summary>
    public class TelecomManager : Java.Lang.Object
    {
        public const string ExtraIncomingCallAddress = "android.telecom.extra.INCOMING_CALL_ADDRESS";
        public const string ExtraPhoneAccountHandle = "android.telecom.extra.PHONE_ACCOUNT_HANDLE";
        public const string ExtraStartCallWithVideoState = "android.telecom.extra.START_CALL_WITH_VIDEO_STATE";
        public const string ExtraIncomingCallExtras = "android.telecom.extra.INCOMING_CALL_EXTRAS";
        internal static readonly TelecomManager Instance = new TelecomManager();
        readonly Dictionary<PhoneAccountHandle, PhoneAccount> accounts = new Dictionary<PhoneAccountHandle, PhoneAccount>();
        TelecomManager() { }
        public bool IsInCall { get; private set; }
        public void RegisterPhoneAccount(PhoneAccount account) { lock (accounts) accounts[account.AccountHandle] = account; }
        public void UnregisterPhoneAccount(PhoneAccountHandle handle) { lock (accounts) accounts.Remove(handle); }
        public PhoneAccount GetPhoneAccount(PhoneAccountHandle account) { lock (accounts) return accounts.TryGetValue(account, out var a) ? a : null; }
        /// <summary>
        /// Always true here, while the real manager can refuse, for example when calls from other
        /// apps are in progress.
        /// </summary>
        public bool IsIncomingCallPermitted(PhoneAccountHandle phoneAccountHandle) => true;
        public void AddNewIncomingCall(PhoneAccountHandle phoneAccount, Bundle extras)
        {
            var type = Android.App.ActivityThread.Resolve(phoneAccount.ComponentName, typeof(ConnectionService));
            new Handler(Looper.MainLooper).Post(() =>
            {
                // A new service instance is created for each call, with none of the service
                // lifecycle the system would run before binding.
                if (type == null || !(Activator.CreateInstance(type) is ConnectionService service)) return;
                var request = new ConnectionRequest(phoneAccount, extras?.GetParcelable(ExtraIncomingCallAddress) as Android.Net.Uri, extras);
                var connection = service.OnCreateIncomingConnection(phoneAccount, request);
                if (connection == null) service.OnCreateIncomingConnectionFailed(phoneAccount, request);
                else { IsInCall = true; connection.OnShowIncomingCallUi(); }
            });
        }
        /// <summary>
        /// Only the IsInCall flag is cleared. No connection is told to disconnect, unlike the real
        /// call.
        /// </summary>
        public bool EndCall() { IsInCall = false; return true; }
        /// <summary>
        /// Both bodies are empty, so nothing is answered or silenced.
        /// </summary>
        public void AcceptRingingCall() { }
        public void SilenceRinger() { }
    }
}

namespace Android.Telephony
{
    public enum CallState { Idle = 0, Ringing = 1, Offhook = 2 }
    [Flags]
    public enum PhoneStateListenerFlags { None = 0, CallState = 32 }

    public class PhoneStateListener : Java.Lang.Object
    {
        public PhoneStateListener() { }
        protected PhoneStateListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void OnCallStateChanged(CallState state, string phoneNumber) { }
    }

    public partial class TelephonyManager
    {
        readonly List<PhoneStateListener> listeners = new List<PhoneStateListener>();
        public CallState CallState { get; private set; } = CallState.Idle;
        public void Listen(PhoneStateListener listener, PhoneStateListenerFlags events)
        {
            lock (listeners)
            {
                listeners.Remove(listener);
                // Unlike Android, adding a listener does not report the current call state to it
                // right away, so it hears only later ReportCallState calls.
                if (events != PhoneStateListenerFlags.None) listeners.Add(listener);
            }
        }
        /// <summary>Host: a phone call changes state (listeners hear it on the main loop).</summary>
        public void ReportCallState(CallState state, string phoneNumber)
        {
            CallState = state;
            PhoneStateListener[] targets;
            lock (listeners) targets = listeners.ToArray();
            var handler = new Handler(Looper.MainLooper);
            foreach (var l in targets) handler.Post(() => l.OnCallStateChanged(state, phoneNumber));
        }
    }
}

namespace Android.Media
{
    public enum ImageFormatType { Unknown = 0, Rgb565 = 4, Nv21 = 17, Jpeg = 256, Yuv420888 = 35 }

    public static class ImageFormat
    {
        public static int GetBitsPerPixel(ImageFormatType format) => format switch { ImageFormatType.Yuv420888 => 12, ImageFormatType.Nv21 => 12, ImageFormatType.Rgb565 => 16, _ => -1 };
    }

    /// <summary>A camera image: planes of bytes.</summary>
    public class Image : Java.Lang.Object
    {
        readonly Plane[] planes;
        public Image(int width, int height, ImageFormatType format, Plane[] planes) { Width = width; Height = height; Format = format; this.planes = planes; CropRect = new Android.Graphics.Rect(0, 0, width, height); }
        public int Width { get; }
        public int Height { get; }
        public ImageFormatType Format { get; }
        public Android.Graphics.Rect CropRect { get; set; }
        public long Timestamp { get; set; }
        public Plane[] GetPlanes() => planes;
        /// <summary>
        /// Empty here, so planes stay readable after Close, while a real Image frees its buffers.
        /// </summary>
        public void Close() { }

        public class Plane : Java.Lang.Object
        {
            public Plane(Java.Nio.ByteBuffer buffer, int rowStride, int pixelStride) { Buffer = buffer; RowStride = rowStride; PixelStride = pixelStride; }
            public Java.Nio.ByteBuffer Buffer { get; }
            public int RowStride { get; }
            public int PixelStride { get; }
        }
    }
}
