// Stand-in for the OpenTok Android SDK (Com.Opentok.Android): sessions of one id meet in an in-process room, as on the service (connections, streams and signals reach the others); the host drives another participant (Participant); no video or audio flows.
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
        /// <summary>
        /// Nothing here sets these, so they stay 0. The SDK reports the dimensions of the published
        /// video.
        /// </summary>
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

    /// <summary>
    /// A session: connects under the token it is given into the room of its session id, where the service announces each
    /// connection created or destroyed and each stream published or unpublished to the other connections, and delivers a
    /// signal to every connection in the room (or the one it is sent to) with its sender's connection.
    /// </summary>
    [Register("com/opentok/android/Session")]
    public class Session : Java.Lang.Object
    {
        public const int SignalMaxTypeLength = 128;
        public const int SignalMaxDataLength = 8192;

        readonly Context context;
        readonly List<PublisherKit> publishers = new List<PublisherKit>();
        readonly List<SubscriberKit> subscribers = new List<SubscriberKit>();
        static readonly Dictionary<string, List<Session>> rooms = new Dictionary<string, List<Session>>();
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

        /// <summary>The connection's data, as the token carries it.</summary>
        internal string ConnectionData { get; set; }

        static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        /// <summary>The connected sessions in this session's room, this one included.</summary>
        List<Session> Room()
        {
            lock (rooms)
            {
                if (!rooms.TryGetValue(SessionId, out var room)) rooms[SessionId] = room = new List<Session>();
                return room;
            }
        }

        List<Session> Others() { lock (rooms) return Room().Where(s => s != this).ToList(); }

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
                // Any non-empty token is accepted, and the connection data comes from
                // ConnectionData instead of the token. The service rejects a token that was not
                // made for this session and API key.
                if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(ApiKey))
                {
                    RaiseError(OpentokError.ErrorCode.AuthorizationFailure, "Authorization failure: no token or api key");
                    return;
                }
                Token = token;
                Connection = new Connection(ConnectionData);
                var others = Others();
                lock (rooms) Room().Add(this);
                Connected?.Invoke(this, new ConnectedEventArgs(this));
                foreach (var other in others)
                {
                    other.ConnectionCreated?.Invoke(other, new ConnectionCreatedEventArgs(other, Connection));
                    ConnectionCreated?.Invoke(this, new ConnectionCreatedEventArgs(this, other.Connection));
                    foreach (var stream in other.publishers.Select(p => p.Stream).Where(s => s != null).ToList())
                        StreamReceived?.Invoke(this, new StreamReceivedEventArgs(this, stream));
                }
            });
        }

        void RaiseError(OpentokError.ErrorCode code, string message) =>
            Error?.Invoke(this, new ErrorEventArgs(this, new OpentokError(OpentokError.Domain.SessionErrorDomain, (int)code, message)));

        /// <summary>
        /// There is no Disconnected event here, so the session that leaves hears nothing, and only
        /// the others get ConnectionDestroyed. The SDK reports onDisconnected to the session's own
        /// listener.
        /// </summary>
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
            var connection = Connection;
            lock (rooms) Room().Remove(this);
            foreach (var other in Others())
                Post(() => other.ConnectionDestroyed?.Invoke(other, new ConnectionDestroyedEventArgs(other, connection)));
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
            foreach (var other in Others())
                Post(() => other.StreamReceived?.Invoke(other, new StreamReceivedEventArgs(other, stream)));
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
            foreach (var other in Others())
                Post(() => other.StreamDropped?.Invoke(other, new StreamDroppedEventArgs(other, stream)));
        }

        /// <summary>The publisher of the stream turned its video off or on: the subscribers to it in the room hear it.</summary>
        internal void VideoChanged(Stream stream, bool hasVideo)
        {
            foreach (var other in Others())
                foreach (var subscriber in other.subscribers.Where(s => s.Stream == stream).ToList())
                    Post(() => subscriber.RaiseVideoChanged(hasVideo, "publishVideo"));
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

        /// <summary>Sends a signal to every connection of the session, this one included, or to the one given.</summary>
        public virtual void SendSignal(string type, string data, Connection connection)
        {
            if (Connection == null)
            {
                Post(() => RaiseError(OpentokError.ErrorCode.SessionDisconnected, "Signal sent while not connected"));
                return;
            }
            // Only the lengths are checked. The service also refuses a type that holds characters
            // other than letters, digits, '-', '_' and '~', which this stub lets through.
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
            var from = Connection;
            List<Session> room;
            lock (rooms) room = Room().Where(s => connection == null || s.Connection == connection).ToList();
            foreach (var to in room)
                Post(() => to.signalListener?.OnSignalReceived(to, type, data, from));
        }

        /// <summary>
        /// These are empty here. In the SDK, onPause pauses the video of the session's publisher
        /// and subscribers while the activity is paused, and onResume restarts it.
        /// </summary>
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
                // Only the stream's flag changes here. The SDK also tells the other sessions
                // through onStreamHasAudioChanged, a listener this stub does not have.
                if (Stream != null) Stream.HasAudio = value;
            }
        }

        public virtual bool PublishVideo
        {
            get => publishVideo;
            set
            {
                publishVideo = value;
                if (Stream == null || Stream.HasVideo == value) return;
                Stream.HasVideo = value;
                // Only the subscribers to this stream are told. The SDK also raises
                // onStreamHasVideoChanged on the other sessions, which this stub does not offer.
                Session.VideoChanged(Stream, value);
            }
        }

        public event EventHandler<StreamCreatedEventArgs> StreamCreated;
        public event EventHandler<StreamDestroyedEventArgs> StreamDestroyed;
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// Styles are only stored here so that GetStyle can return them. In the SDK, a style such
        /// as the video scale changes how the renderer draws the view.
        /// </summary>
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

        /// <summary>
        /// This toggles between 1 and 0 only. The SDK's cycleCamera steps through every camera the
        /// device has, so on a device with more than two cameras the order differs.
        /// </summary>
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

        internal void RaiseVideoChanged(bool hasVideo, string reason)
        {
            if (!subscribeToVideo) return;
            if (hasVideo) VideoEnabled?.Invoke(this, new VideoEnabledEventArgs(this, reason));
            else VideoDisabled?.Invoke(this, new VideoDisabledEventArgs(this, reason));
        }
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

    /// <summary>
    /// Not part of the SDK: another participant of a session, driven by the host (the professional's side of a call). It
    /// joins the room of a session id under a name and, once connected, publishes its camera and microphone; it sends
    /// signals (to everyone, or to one connection), keeps the signals it receives, turns its camera off and on, and leaves.
    /// </summary>
    public sealed class Participant : Java.Lang.Object, Session.ISignalListener
    {
        readonly Session session;
        readonly PublisherKit publisher;
        readonly List<(string Type, string Data, Connection From)> signals = new List<(string, string, Connection)>();

        Participant(string apiKey, string sessionId, string name)
        {
            var context = global::Android.App.Application.Context;
            session = new Session(context, apiKey, sessionId) { ConnectionData = name };
            publisher = new PublisherKit(context, name);
            session.SetSignalListener(this);
            session.Connected += (s, e) => session.Publish(publisher);
        }

        /// <summary>Joins the session (on the main loop) under the name; once connected it publishes.</summary>
        public static Participant Join(string apiKey, string sessionId, string name)
        {
            var participant = new Participant(apiKey, sessionId, name);
            participant.session.Connect(name);
            return participant;
        }

        public Connection Connection => session.Connection;
        public bool IsPublishing => publisher.Stream != null;

        /// <summary>The signals received, in order, with the connection each came from (its own too, as the service sends them).</summary>
        public IReadOnlyList<(string Type, string Data, Connection From)> Signals { get { lock (signals) return signals.ToList(); } }

        public void SendSignal(string type, string data, Connection to = null) => session.SendSignal(type, data, to);

        public bool Camera { get => publisher.PublishVideo; set => publisher.PublishVideo = value; }

        public void Leave() => session.Disconnect();

        void Session.ISignalListener.OnSignalReceived(Session s, string type, string data, Connection connection)
        {
            lock (signals) signals.Add((type, data, connection));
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

        /// <summary>Carries the samples: the captured ones are taken in; no audio flows between the participants, so what is rendered is silence.</summary>
        [Register("com/opentok/android/BaseAudioDevice$AudioBus")]
        public class AudioBus : Java.Lang.Object
        {
            readonly BaseAudioDevice device;

            internal AudioBus(BaseAudioDevice device) { this.device = device; }

            public long CapturedSamples { get; private set; }

            public void WriteCaptureData(ByteBuffer data, int numberOfSamples)
            {
                // Captured samples are only counted here. The SDK sends them out as the published
                // stream's audio.
                CapturedSamples += numberOfSamples;
            }

            /// <summary>Fills the buffer with the samples to play and returns how many it filled.</summary>
            public int ReadRenderData(ByteBuffer data, int numberOfSamples)
            {
                // The buffer gets zeros here in place of the subscribers' audio that the SDK mixes
                // in. Bytes are capped by capacity: with 480 samples in stereo that is 480·2·2 =
                // 1920 bytes, but a buffer of 1000 bytes takes 1000, and 1000 / 4 = 250 samples
                // are returned.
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
