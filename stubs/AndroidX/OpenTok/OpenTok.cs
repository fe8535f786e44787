// Stand-in for the OpenTok Android SDK (Com.Opentok.Android): a session on this device only; it holds the local connection and streams and delivers signals, with no video server behind it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Java.Nio;

namespace Com.Opentok.Android
{
    [Register("com/opentok/android/Connection")]
    public class Connection : Java.Lang.Object
    {
        internal Connection(string data)
        {
            ConnectionId = Guid.NewGuid().ToString();
            CreationTime = DateTime.UtcNow;
            Data = data;
        }

        public string ConnectionId { get; }
        public DateTime CreationTime { get; }
        public string Data { get; }
    }

    [Register("com/opentok/android/Stream")]
    public class Stream : Java.Lang.Object
    {
        internal Stream(Session session, Connection connection, string name, bool hasAudio, bool hasVideo)
        {
            Session = session;
            Connection = connection;
            Name = name;
            HasAudio = hasAudio;
            HasVideo = hasVideo;
            StreamId = Guid.NewGuid().ToString();
            CreationTime = DateTime.UtcNow;
        }

        public string StreamId { get; }
        public string Name { get; }
        public Session Session { get; }
        public Connection Connection { get; }
        public DateTime CreationTime { get; }
        public bool HasAudio { get; internal set; }
        public bool HasVideo { get; internal set; }
        public int VideoWidth { get; internal set; }
        public int VideoHeight { get; internal set; }
    }

    [Register("com/opentok/android/OpentokError")]
    public class OpentokError : Java.Lang.Object
    {
        public enum ErrorCode
        {
            UnknownError = -99999,
            AuthorizationFailure = 1004,
            InvalidSessionId = 1005,
            ConnectionFailed = 1006,
            NoMessagingServer = 1503,
            ConnectionRefused = 1023,
            SessionStateFailed = 1020,
            P2PSessionMaxParticipants = 1403,
            SessionConnectionTimeout = 1021,
            SessionInternalError = 2000,
            SessionInvalidSignalType = 1461,
            SessionSignalDataTooLong = 1413,
            SessionSignalTypeTooLong = 1414,
            ConnectionDropped = 1022,
            SessionDisconnected = 1010,
            PublisherInternalError = 2000 + 1,
            SubscriberInternalError = 2000 + 2,
        }

        public enum Domain { SessionErrorDomain, PublisherErrorDomain, SubscriberErrorDomain }

        readonly ErrorCode code;

        public OpentokError(Domain errorDomain, int errorCode, string msg)
        {
            ErrorDomain = errorDomain;
            code = (ErrorCode)errorCode;
            Message = msg;
        }

        public Domain ErrorDomain { get; }
        public string Message { get; }
        public ErrorCode GetErrorCode() => code;
        public override string ToString() => ErrorDomain + " " + code + ": " + Message;
    }

    /// <summary>A session: connects this device under the token it is given, keeps the streams published into it and delivers signals to every connection in it.</summary>
    [Register("com/opentok/android/Session")]
    public class Session : Java.Lang.Object
    {
        public const int SignalMaxTypeLength = 128;
        public const int SignalMaxDataLength = 8192;

        readonly Context context;
        readonly List<PublisherKit> publishers = new List<PublisherKit>();
        readonly List<SubscriberKit> subscribers = new List<SubscriberKit>();
        ISignalListener signalListener;

        public Session(Context context, string apiKey, string sessionId)
        {
            this.context = context;
            ApiKey = apiKey;
            SessionId = sessionId;
        }

        public string ApiKey { get; }
        public string SessionId { get; }
        public string Token { get; private set; }
        public Connection Connection { get; private set; }
        public IReadOnlyList<PublisherKit> Publishers => publishers;
        public IReadOnlyList<SubscriberKit> Subscribers => subscribers;

        public event EventHandler<ConnectedEventArgs> Connected;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<StreamReceivedEventArgs> StreamReceived;
        public event EventHandler<StreamDroppedEventArgs> StreamDropped;
        public event EventHandler<ConnectionCreatedEventArgs> ConnectionCreated;
        public event EventHandler<ConnectionDestroyedEventArgs> ConnectionDestroyed;

        static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        /// <summary>Connects with the token; a session without an id or token is refused, as the service would.</summary>
        public virtual void Connect(string token)
        {
            Post(() =>
            {
                if (string.IsNullOrEmpty(SessionId))
                {
                    RaiseError(OpentokError.ErrorCode.InvalidSessionId, "Invalid session id");
                    return;
                }
                if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(ApiKey))
                {
                    RaiseError(OpentokError.ErrorCode.AuthorizationFailure, "Authorization failure: no token or api key");
                    return;
                }
                Token = token;
                Connection = new Connection(null);
                Connected?.Invoke(this, new ConnectedEventArgs(this));
            });
        }

        void RaiseError(OpentokError.ErrorCode code, string message) =>
            Error?.Invoke(this, new ErrorEventArgs(this, new OpentokError(OpentokError.Domain.SessionErrorDomain, (int)code, message)));

        public virtual void Disconnect()
        {
            if (Connection == null)
            {
                return;
            }
            foreach (var publisher in publishers.ToList())
            {
                Unpublish(publisher);
            }
            foreach (var subscriber in subscribers.ToList())
            {
                Unsubscribe(subscriber);
            }
            Connection = null;
        }

        public virtual void Publish(PublisherKit publisher)
        {
            if (Connection == null)
            {
                Post(() => publisher.RaiseError(OpentokError.ErrorCode.SessionDisconnected, "Session is not connected"));
                return;
            }
            if (publisher == null || publishers.Contains(publisher))
            {
                return;
            }
            publishers.Add(publisher);
            var stream = new Stream(this, Connection, publisher.Name, publisher.PublishAudio, publisher.PublishVideo);
            publisher.Attach(this, stream);
            Post(() => publisher.RaiseStreamCreated(stream));
        }

        public virtual void Unpublish(PublisherKit publisher)
        {
            if (publisher == null || !publishers.Remove(publisher))
            {
                return;
            }
            var stream = publisher.Stream;
            publisher.Attach(null, null);
            Post(() => publisher.RaiseStreamDestroyed(stream));
        }

        public virtual void Subscribe(SubscriberKit subscriber)
        {
            if (subscriber == null || subscribers.Contains(subscriber))
            {
                return;
            }
            if (Connection == null)
            {
                Post(() => subscriber.RaiseError(OpentokError.ErrorCode.SessionDisconnected, "Session is not connected"));
                return;
            }
            subscribers.Add(subscriber);
            Post(() => subscriber.RaiseConnected());
        }

        public virtual void Unsubscribe(SubscriberKit subscriber)
        {
            subscribers.Remove(subscriber);
        }

        public virtual void SetSignalListener(ISignalListener listener) { signalListener = listener; }

        public virtual void SendSignal(string type, string data) => SendSignal(type, data, null);

        /// <summary>Sends a signal to every connection of the session; this device's own connection is the only one here.</summary>
        public virtual void SendSignal(string type, string data, Connection connection)
        {
            if (Connection == null)
            {
                Post(() => RaiseError(OpentokError.ErrorCode.SessionDisconnected, "Signal sent while not connected"));
                return;
            }
            if ((type?.Length ?? 0) > SignalMaxTypeLength)
            {
                Post(() => RaiseError(OpentokError.ErrorCode.SessionSignalTypeTooLong, "Signal type too long"));
                return;
            }
            if ((data?.Length ?? 0) > SignalMaxDataLength)
            {
                Post(() => RaiseError(OpentokError.ErrorCode.SessionSignalDataTooLong, "Signal data too long"));
                return;
            }
            if (connection != null && connection != Connection)
            {
                return;
            }
            var from = Connection;
            Post(() =>
            {
                signalListener?.OnSignalReceived(this, type, data, from);
            });
        }

        public virtual void OnPause() { }
        public virtual void OnResume() { }

        public interface ISignalListener : IJavaObject
        {
            void OnSignalReceived(Session session, string type, string data, Connection connection);
        }

        public class ConnectedEventArgs : EventArgs
        {
            public ConnectedEventArgs(Session p0) { P0 = p0; }
            public Session P0 { get; }
        }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(Session p0, OpentokError p1) { P0 = p0; P1 = p1; }
            public Session P0 { get; }
            public OpentokError P1 { get; }
        }

        public class StreamReceivedEventArgs : EventArgs
        {
            public StreamReceivedEventArgs(Session p0, Stream p1) { P0 = p0; P1 = p1; }
            public Session P0 { get; }
            public Stream P1 { get; }
        }

        public class StreamDroppedEventArgs : EventArgs
        {
            public StreamDroppedEventArgs(Session p0, Stream p1) { P0 = p0; P1 = p1; }
            public Session P0 { get; }
            public Stream P1 { get; }
        }

        public class ConnectionCreatedEventArgs : EventArgs
        {
            public ConnectionCreatedEventArgs(Session p0, Connection p1) { P0 = p0; P1 = p1; }
            public Session P0 { get; }
            public Connection P1 { get; }
        }

        public class ConnectionDestroyedEventArgs : EventArgs
        {
            public ConnectionDestroyedEventArgs(Session p0, Connection p1) { P0 = p0; P1 = p1; }
            public Session P0 { get; }
            public Connection P1 { get; }
        }

    }

    /// <summary>Publishes this device's camera and microphone into a session.</summary>
    [Register("com/opentok/android/PublisherKit")]
    public class PublisherKit : Java.Lang.Object
    {
        readonly Dictionary<string, string> styles = new Dictionary<string, string>();

        public PublisherKit(Context context, string name)
        {
            Context = context;
            Name = name;
            View = new View(context);
        }

        protected Context Context { get; }
        public string Name { get; }
        public View View { get; private set; }
        public Stream Stream { get; private set; }
        public Session Session { get; private set; }
        public bool IsDestroyed { get; private set; }

        bool publishAudio = true;
        bool publishVideo = true;

        public virtual bool PublishAudio
        {
            get => publishAudio;
            set
            {
                publishAudio = value;
                if (Stream != null) Stream.HasAudio = value;
            }
        }

        public virtual bool PublishVideo
        {
            get => publishVideo;
            set
            {
                publishVideo = value;
                if (Stream != null) Stream.HasVideo = value;
            }
        }

        public event EventHandler<StreamCreatedEventArgs> StreamCreated;
        public event EventHandler<StreamDestroyedEventArgs> StreamDestroyed;
        public event EventHandler<ErrorEventArgs> Error;

        public virtual void SetStyle(string key, string value) => styles[key] = value;
        public string GetStyle(string key) => styles.TryGetValue(key, out var value) ? value : null;

        internal void Attach(Session session, Stream stream)
        {
            Session = session;
            Stream = stream;
        }

        internal void RaiseStreamCreated(Stream stream) => StreamCreated?.Invoke(this, new StreamCreatedEventArgs(this, stream));
        internal void RaiseStreamDestroyed(Stream stream) => StreamDestroyed?.Invoke(this, new StreamDestroyedEventArgs(this, stream));
        internal void RaiseError(OpentokError.ErrorCode code, string message) =>
            Error?.Invoke(this, new ErrorEventArgs(this, new OpentokError(OpentokError.Domain.PublisherErrorDomain, (int)code, message)));

        public virtual void OnPause() { }
        public virtual void OnResume() { }
        public virtual void OnStop() { }

        public virtual void Destroy()
        {
            Session?.Unpublish(this);
            IsDestroyed = true;
            View = null;
        }

        public class StreamCreatedEventArgs : EventArgs
        {
            public StreamCreatedEventArgs(PublisherKit p0, Stream p1) { P0 = p0; P1 = p1; }
            public PublisherKit P0 { get; }
            public Stream P1 { get; }
        }

        public class StreamDestroyedEventArgs : EventArgs
        {
            public StreamDestroyedEventArgs(PublisherKit p0, Stream p1) { P0 = p0; P1 = p1; }
            public PublisherKit P0 { get; }
            public Stream P1 { get; }
        }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(PublisherKit p0, OpentokError p1) { P0 = p0; P1 = p1; }
            public PublisherKit P0 { get; }
            public OpentokError P1 { get; }
        }
    }

    [Register("com/opentok/android/Publisher")]
    public class Publisher : PublisherKit
    {
        public enum CameraCaptureResolution { Low, Medium, High, High1080p }
        public enum CameraCaptureFrameRate { Fps1, Fps7, Fps15, Fps30 }

        public Publisher(Context context, string name, CameraCaptureResolution resolution, CameraCaptureFrameRate frameRate) : base(context, name)
        {
            Resolution = resolution;
            FrameRate = frameRate;
        }

        public Publisher(Context context, string name) : this(context, name, CameraCaptureResolution.Medium, CameraCaptureFrameRate.Fps30) { }

        public CameraCaptureResolution Resolution { get; }
        public CameraCaptureFrameRate FrameRate { get; }

        /// <summary>The camera in use: 1 front, 0 back.</summary>
        public int CameraId { get; private set; } = 1;

        public virtual void CycleCamera() { CameraId = CameraId == 1 ? 0 : 1; }
        public virtual void SwapCamera() => CycleCamera();
    }

    /// <summary>Receives one stream of a session.</summary>
    [Register("com/opentok/android/SubscriberKit")]
    public class SubscriberKit : Java.Lang.Object
    {
        readonly Dictionary<string, string> styles = new Dictionary<string, string>();
        bool subscribeToVideo = true;

        public SubscriberKit(Context context, Stream stream)
        {
            Context = context;
            Stream = stream;
            View = new View(context);
        }

        protected Context Context { get; }
        public Stream Stream { get; }
        public View View { get; private set; }
        public Session Session => Stream?.Session;
        public virtual bool SubscribeToAudio { get; set; } = true;

        public virtual bool SubscribeToVideo
        {
            get => subscribeToVideo;
            set
            {
                if (subscribeToVideo == value)
                {
                    return;
                }
                subscribeToVideo = value;
                if (value && Stream?.HasVideo == true)
                {
                    VideoEnabled?.Invoke(this, new VideoEnabledEventArgs(this, "subscribeToVideo"));
                }
                else if (!value)
                {
                    VideoDisabled?.Invoke(this, new VideoDisabledEventArgs(this, "subscribeToVideo"));
                }
            }
        }

        public event EventHandler<ConnectedEventArgs> Connected;
        public event EventHandler<VideoEnabledEventArgs> VideoEnabled;
        public event EventHandler<VideoDisabledEventArgs> VideoDisabled;
        public event EventHandler<ErrorEventArgs> Error;

        public virtual void SetStyle(string key, string value) => styles[key] = value;
        public string GetStyle(string key) => styles.TryGetValue(key, out var value) ? value : null;

        internal void RaiseConnected() => Connected?.Invoke(this, new ConnectedEventArgs(this));
        internal void RaiseError(OpentokError.ErrorCode code, string message) =>
            Error?.Invoke(this, new ErrorEventArgs(this, new OpentokError(OpentokError.Domain.SubscriberErrorDomain, (int)code, message)));

        public virtual void OnPause() { }
        public virtual void OnResume() { }

        public virtual void Destroy()
        {
            Session?.Unsubscribe(this);
            View = null;
        }

        public class ConnectedEventArgs : EventArgs
        {
            public ConnectedEventArgs(SubscriberKit p0) { P0 = p0; }
            public SubscriberKit P0 { get; }
        }

        public class VideoEnabledEventArgs : EventArgs
        {
            public VideoEnabledEventArgs(SubscriberKit p0, string p1) { P0 = p0; P1 = p1; }
            public SubscriberKit P0 { get; }
            public string P1 { get; }
        }

        public class VideoDisabledEventArgs : EventArgs
        {
            public VideoDisabledEventArgs(SubscriberKit p0, string p1) { P0 = p0; P1 = p1; }
            public SubscriberKit P0 { get; }
            public string P1 { get; }
        }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(SubscriberKit p0, OpentokError p1) { P0 = p0; P1 = p1; }
            public SubscriberKit P0 { get; }
            public OpentokError P1 { get; }
        }
    }

    [Register("com/opentok/android/Subscriber")]
    public class Subscriber : SubscriberKit
    {
        public Subscriber(Context context, Stream stream) : base(context, stream) { }
    }

    /// <summary>The audio device the SDK captures from and renders to; the app may set its own.</summary>
    [Register("com/opentok/android/AudioDeviceManager")]
    public static class AudioDeviceManager
    {
        public static BaseAudioDevice AudioDevice { get; set; }
    }

    /// <summary>An audio device: the SDK moves capture and render samples through its audio bus.</summary>
    [Register("com/opentok/android/BaseAudioDevice")]
    public abstract class BaseAudioDevice : Java.Lang.Object
    {
        public enum OutputMode { SpeakerPhone, Handset }

        readonly AudioBus audioBus;
        OutputMode outputMode = OutputMode.SpeakerPhone;

        protected BaseAudioDevice() { audioBus = new AudioBus(this); }

        public abstract AudioSettings CaptureSettings { get; }
        public abstract AudioSettings RenderSettings { get; }
        public abstract int EstimatedCaptureDelay { get; }
        public abstract int EstimatedRenderDelay { get; }

        public abstract bool InitCapturer();
        public abstract bool StartCapturer();
        public abstract bool StopCapturer();
        public abstract bool DestroyCapturer();
        public abstract bool InitRenderer();
        public abstract bool StartRenderer();
        public abstract bool StopRenderer();
        public abstract bool DestroyRenderer();
        public abstract void OnPause();
        public abstract void OnResume();

        public virtual bool SetOutputMode(OutputMode mode)
        {
            outputMode = mode;
            return true;
        }

        public virtual OutputMode GetOutputMode() => outputMode;

        public AudioBus GetAudioBus() => audioBus;

        /// <summary>Carries the samples: the captured ones are taken in; with no other participant in the session, what is rendered is silence.</summary>
        [Register("com/opentok/android/BaseAudioDevice$AudioBus")]
        public class AudioBus : Java.Lang.Object
        {
            readonly BaseAudioDevice device;

            internal AudioBus(BaseAudioDevice device) { this.device = device; }

            public long CapturedSamples { get; private set; }

            public void WriteCaptureData(ByteBuffer data, int numberOfSamples)
            {
                CapturedSamples += numberOfSamples;
            }

            /// <summary>Fills the buffer with the samples to play and returns how many it filled.</summary>
            public int ReadRenderData(ByteBuffer data, int numberOfSamples)
            {
                var channels = Math.Max(1, device.RenderSettings?.NumChannels ?? 1);
                var bytes = Math.Min(numberOfSamples * channels * 2, data.Capacity());
                data.Clear();
                data.Put(new byte[bytes]);
                return bytes / (channels * 2);
            }
        }

        [Register("com/opentok/android/BaseAudioDevice$AudioSettings")]
        public class AudioSettings : Java.Lang.Object
        {
            public AudioSettings(int sampleRate, int numChannels)
            {
                SampleRate = sampleRate;
                NumChannels = numChannels;
            }

            public int SampleRate { get; set; }
            public int NumChannels { get; set; }
        }
    }
}
