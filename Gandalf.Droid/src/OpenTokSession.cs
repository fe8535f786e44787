/*
 * Wraps an OpenTok Android session behind ISession. It creates and connects the native session on
 * the main thread, turns the first connect outcome into a ConnectionResponse task, and forwards
 * connection-ended and stream added or dropped events to its own listeners. Publish, Subscribe and
 * Disconnect hand the native objects inside the OpenTokPublisher and OpenTokSubscriber wrappers to
 * the session. Session stays null until the action queued by Connect has run.
 * OpenTokSessionErrorCodeMapper reduces native error codes to SessionConnectionIssue values.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Managers.VoipManager;
using MvvmCross;
using CyveZo.App.Common.Logging;
using EventHandler = System.EventHandler;

namespace Gandalf.Droid
{
    /// <summary>
    /// This class is used as a wrapper to 
    /// Opentok Android Sessions
    /// </summary>
    public class OpenTokSession : ISession
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<OpenTokSession>();

        private readonly string _apiKey;
        private readonly string _sessionID;

        /// <summary>
        /// Completed at most once because every outcome goes through TrySetResult: the first of
        /// connected, error or exception wins and later results are ignored. One source exists per
        /// instance, so repeated Connect calls return the same task.
        /// </summary>
        private readonly TaskCompletionSource<ConnectionResponse> _connectionCompletionSource;
        /// <summary>
        /// Resolved from the MvvmCross container in the constructor, so the container must already
        /// hold a dispatcher when this class is created.
        /// </summary>
        private readonly MvvmCross.Base.IMvxMainThreadDispatcher _mainThreadDispatcher;

        public OpenTokSession(string apiKey, string sessionID)
        {
            logger.Debug("OpenTokSession Constructor SessionID = " + sessionID);
            _apiKey = apiKey;
            _sessionID = sessionID;
            _connectionCompletionSource = new TaskCompletionSource<ConnectionResponse>();
            _mainThreadDispatcher =
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadDispatcher>();
        }

        public Com.Opentok.Android.Session Session { get; private set; }

        /// <summary>
        /// The returned task completes through OnConnected or SessionError, whichever fires
        /// first, or with a failure if creating or connecting the session throws. Session is created and connected on the main thread, so it stays null until that
        /// action has run.
        /// </summary>
        public Task<ConnectionResponse> Connect(string userToken)
        {
            _mainThreadDispatcher.RequestMainThreadAction(() =>
            {
                try
                {
                    Session = new Com.Opentok.Android.Session(Android.App.Application.Context, _apiKey, _sessionID);
                    // Handlers are attached before Connect so that a Connected or Error raised by
                    // this attempt reaches OnConnected or SessionError.
                    SubscribeToEvents(Session, true);
                    Session.Connect(userToken);
                }
                catch (Exception e)
                {
                    logger.Debug("OpenTokSession Connect " + e.Message);
                    // A thrown exception is turned into a failed ConnectionResponse with NotKnown,
                    // so the caller gets a result here rather than a faulted task.
                    _connectionCompletionSource.TrySetResult(new ConnectionResponse(false, SessionConnectionIssue.NotKnown));
                }
            }, true);
            return _connectionCompletionSource.Task;
        }

        /// <summary>
        /// Handlers are detached first so teardown is not forwarded as ConnectionEnded or stream
        /// events. Then whichever of publisher and subscriber is non-null is unpublished or
        /// unsubscribed, the session disconnects and the VoIP manager is asked to end the system
        /// call. The casts throw unless the arguments are OpenTokPublisher and OpenTokSubscriber.
        /// </summary>
        public void Disconnect(IPublisher publisher, ISubscriber subscriber)
        {
            SubscribeToEvents(Session, false);
            if (publisher != null)
                Session.Unpublish(((OpenTokPublisher)publisher).Publisher);
            if (subscriber != null)
                Session.Unsubscribe(((OpenTokSubscriber)subscriber).Subscriber);
            Session.Disconnect();
            logger.Debug("Calling EndCallAsync from OpenTokSession.cs Disconnect() method");
            Mvx.IoCProvider.Resolve<IVoipManager>().RequestSystemToEndCall();
        }

        /// <summary>
        /// Requires Session to exist and publisher to be an OpenTokPublisher, or the cast throws.
        /// </summary>
        public void Publish(IPublisher publisher)
        {
            Session.Publish(((OpenTokPublisher)publisher).Publisher);
        }

        public void Subscribe(ISubscriber subscriber)
        {
            Session.Subscribe(((OpenTokSubscriber)subscriber).Subscriber);
        }

        /// <summary>
        /// Releases the Java peer behind Session, which must be non-null here.
        /// </summary>
        public void Dispose()
        {
            ((Java.Lang.Object)Session).Dispose();
        }

        /// <summary>
        /// Adds or removes the same six handlers depending on attachToEvents, keeping both branches
        /// mirrored so Disconnect removes what Connect added.
        /// </summary>
        private void SubscribeToEvents(Com.Opentok.Android.Session session, bool attachToEvents = true)
        {
            if (attachToEvents)
            {
                session.Error += SessionError;
                session.ConnectionDestroyed += OnConnectionDestroyed;
                session.Connected += OnConnected;
                session.StreamReceived += OnStreamReceived;
                session.StreamDropped += OnStreamDropped;
                session.ConnectionCreated += OnConnectionCreated;
            }
            else
            {
                session.Error -= SessionError;
                session.ConnectionDestroyed -= OnConnectionDestroyed;
                session.Connected -= OnConnected;
                session.StreamReceived -= OnStreamReceived;
                session.StreamDropped -= OnStreamDropped;
                session.ConnectionCreated -= OnConnectionCreated;
            }
        }

        private void OnConnectionCreated(object sender, Com.Opentok.Android.Session.ConnectionCreatedEventArgs e)
        {
            logger.Debug("OpenTokSession OnConnectionCreated " + e.P0.SessionId);
        }

        /// <summary>
        /// Logs the native error, maps its code and completes the connect task with failure. If the
        /// task already completed, for example after OnConnected, the error is only logged.
        /// </summary>
        private void SessionError(object sender, Com.Opentok.Android.Session.ErrorEventArgs e)
        {
            logger.Debug("OpenTokSession SessionError");
            var errorCode = e.P1.GetErrorCode();
            logger.Error("{0}: Error code {1} and description {2}", nameof(SessionError), errorCode, e.P1.Message);
            var map = OpenTokSessionErrorCodeMapper.GetMap(errorCode);
            _connectionCompletionSource.TrySetResult(new ConnectionResponse(false, map));
        }

        /// <summary>
        /// Listeners receive SessionConnectionStatusEventArgs with false, passed through the plain
        /// EventHandler signature.
        /// </summary>
        private void OnConnectionDestroyed(object sender, Com.Opentok.Android.Session.ConnectionDestroyedEventArgs e)
        {
            logger.Debug("OpenTokSession OnConnectionDestroyed");
            ConnectionEnded?.Invoke(this,
                new Gandalf.OpenTok.EventsArgs.SessionConnectionStatusEventArgs(false));
        }

        private void OnConnected(object sender, Com.Opentok.Android.Session.ConnectedEventArgs e)
        {
            logger.Debug("OpenTokSession OnConnected");
            _connectionCompletionSource.TrySetResult(new ConnectionResponse(true, SessionConnectionIssue.None));
        }

        private void OnStreamReceived(object sender, Com.Opentok.Android.Session.StreamReceivedEventArgs e)
        {
            // True marks a received stream and false, in OnStreamDropped, a dropped one. The
            // native stream travels on as an untyped payload.
            StreamStatusChanged?.Invoke(this, new OpenTok.EventsArgs.SessionStreamStatusEventArgs(true, e.P1));
        }

        private void OnStreamDropped(object sender, Com.Opentok.Android.Session.StreamDroppedEventArgs e)
        {
            StreamStatusChanged?.Invoke(this, new OpenTok.EventsArgs.SessionStreamStatusEventArgs(false, e.P1));
        }

        public event EventHandler ConnectionEnded;

        public event EventHandler<OpenTok.EventsArgs.SessionStreamStatusEventArgs> StreamStatusChanged;
    }

    public static class OpenTokSessionErrorCodeMapper
    {
        /// <summary>
        /// Only two codes get specific values. For example, ConnectionFailed becomes NoNetwork, and
        /// any code other than it and AuthorizationFailure falls through to NotKnown.
        /// </summary>
        public static SessionConnectionIssue GetMap(Com.Opentok.Android.OpentokError.ErrorCode opentokError)
        {
            if (opentokError == Com.Opentok.Android.OpentokError.ErrorCode.AuthorizationFailure)
            {
                return SessionConnectionIssue.AuthorizationFailure;
            }
            if (opentokError == Com.Opentok.Android.OpentokError.ErrorCode.ConnectionFailed)
            {
                return SessionConnectionIssue.NoNetwork;
            }
            return SessionConnectionIssue.NotKnown;
        }
    }
}
