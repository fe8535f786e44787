/*
 * Runs one video-call session at a time through factory-made session, publisher and subscriber
 * objects. InitNewSession closes any earlier session, turns all media flags on, connects, and on
 * success creates the MessageCentral. It also performs a publish that PublishWhenConnected asked
 * for while the connection was still pending. When the session reports a remote stream, a single
 * subscriber is created. EndSession unhooks and disposes everything and clears the flags; it also
 * runs from Dispose and when the connection ends. _syncRoot guards the media objects, and the
 * Is*Enabled setters push changes to the live publisher or subscriber.
 */
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using System;
using System.Threading.Tasks;
using Gandalf.OpenTok.EventsArgs;
using Gandalf.OpenTok.SignalProtocol;

namespace Gandalf
{
    public class WebRTCManager : IVideoCallManager
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<WebRTCManager>();
        private SessionIDs _sessionIDs = null;
        /// <summary>
        /// This lock is taken by Publish, Subscribe, EndSession and the subscriber handlers.
        /// Monitor locks are re-entrant, so EndSession can run from a handler on a thread that
        /// already holds it.
        /// </summary>
        protected object _syncRoot = new object();
        protected bool _subscriberConnected = false;
        /// <summary>
        /// Every event starts with an empty delegate, so it can be raised without a null check.
        /// Removing these initializers would throw whenever nothing is subscribed.
        /// </summary>
        public event Action OnSessionEnded = delegate () { };
        public event Action OnPublishStarted = delegate () { };
        public event Action<object> OnLocaleStreamCreated = delegate (object a) { };
        public event Action<object> OnRemoteStreamCreated = delegate (object a) { };
        public event Action OnLocaleStreamDestroyed = delegate () { };
        public event Action OnRemoteStreamDestroyed = delegate () { };
        public event Action<int, string> OnConnectionErrorStatusChanged = delegate (int a, string b) { };
        public event Action<AudioStatus> OnSubscriberAudioStatusChanged = delegate (AudioStatus a) { };
        public event Action OnVideoSubscriptionChanged = delegate () { };
        /// <summary>
        /// True only while EndSession runs; it is reset in its finally block.
        /// </summary>
        protected bool _sessionTerminationIsInProgress = false;
        private readonly MvvmCross.Base.IMvxMainThreadDispatcher _mainThreadDispatcher;

        public WebRTCManager(IWebRTCFactory webRTCFactory)
        {
            WebRTCFactory = webRTCFactory;
            // The dispatcher is resolved from the MvvmCross container, so that container must be
            // set up before this manager is constructed.
            _mainThreadDispatcher = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadDispatcher>();
        }

        public IWebRTCFactory WebRTCFactory { get; set; }

        private ISession _session = null;
        private IPublisher _publisher = null;
        private ISubscriber _subscriber = null;
        private bool _isVideoPublishingEnabled = false;
        public bool IsVideoPublishingEnabled
        {
            get { return _isVideoPublishingEnabled; }
            set
            {
                // Every flag setter returns early when the value is unchanged, so its change
                // handler or event runs only on a real change.
                if (_isVideoPublishingEnabled == value)
                    return;

                _isVideoPublishingEnabled = value;
                OnVideoPublishingChanged();
            }
        }
        /// <summary>
        /// Audio publishing starts out on, unlike the other flags; InitNewSession sets all of them
        /// to true anyway.
        /// </summary>
        private bool _isAudioPublishingEnabled = true;
        public bool IsAudioPublishingEnabled
        {
            get { return _isAudioPublishingEnabled; }
            set
            {
                if (_isAudioPublishingEnabled == value)
                    return;

                _isAudioPublishingEnabled = value;
                OnAudioPublishingChanged();
            }
        }

        private bool _isVideoSubscriptionEnabled = false;
        public bool IsVideoSubscriptionEnabled
        {
            get { return _isVideoSubscriptionEnabled; }
            set
            {
                if (_isVideoSubscriptionEnabled == value)
                    return;

                _isVideoSubscriptionEnabled = value;
                // Unlike the audio flag, this setter does not touch _subscriber. It only raises
                // OnVideoSubscriptionChanged for listeners.
                OnVideoSubscriptionChanged();
            }
        }
        private bool _isAudioSubscriptionEnabled = false;
        public bool IsAudioSubscriptionEnabled
        {
            get { return _isAudioSubscriptionEnabled; }
            set
            {
                if (_isAudioSubscriptionEnabled == value)
                    return;

                _isAudioSubscriptionEnabled = value;
                OnAudioSubscriptionChanged();
            }
        }

        private bool _isSubscriberVideoEnabled = false;
        public bool IsSubscriberVideoEnabled
        {
            get { return _isSubscriberVideoEnabled; }
            set
            {
                if (_isSubscriberVideoEnabled == value)
                    return;

                _isSubscriberVideoEnabled = value;
                // Raises the same event as IsVideoSubscriptionEnabled, so listeners can't tell
                // which of the two flags changed.
                OnVideoSubscriptionChanged();
            }
        }

        public Gandalf.OpenTok.SignalProtocol.IMessageCentral MessageCentral { get; set; }

        /// <summary>
        /// These two fields coordinate a publish requested before the connection exists.
        /// _didConnect is reset only by InitNewSession, not by EndSession.
        /// </summary>
        private bool _didConnect = false;
        private bool _shouldPublishWhenConnected = false;

        public void Dispose()
        {
            EndSession();
        }
        /// <summary>
        /// Init new session to communicate with another browser/application
        /// </summary>
        public async Task<ConnectionResponse> InitNewSession(SessionIDs sessionIDs)
        {
            // Closing the old session also raises OnSessionEnded and sets every flag to false
            // before the new one starts.
            if (_session != null)
                EndSession();

            _sessionIDs = sessionIDs;
            // Clearing the pending request here keeps a request from an earlier session from
            // carrying over. A PublishWhenConnected call made while Connect is awaited still sets
            // it, and it is acted on below.
            _shouldPublishWhenConnected = false;
            _didConnect = false;

            // After EndSession no publisher or subscriber exists, so these assignments only raise
            // OnVideoSubscriptionChanged when the video flags flip from false to true.
            IsVideoPublishingEnabled = true;
            IsAudioPublishingEnabled = true;
            IsVideoSubscriptionEnabled = true;
            IsAudioSubscriptionEnabled = true;
            IsSubscriberVideoEnabled = true;

            _session = WebRTCFactory.CreateSession(_sessionIDs.APIKey, _sessionIDs.SessionID);
            // Session events are hooked before Connect is awaited, so stream and disconnect events
            // raised during the connection attempt reach this manager.
            SubscribeForSessionEvents(_session);

            var response = await _session.Connect(_sessionIDs.UserToken);
            if (response.DidConnect)
            {
                _didConnect = true;
                logger.Trace($"WebRTCManager DID connect");

                // The signal channel is created only after a successful connect; a failed attempt
                // does not create one.
                MessageCentral = new MessageCentral(WebRTCFactory.CreateSignalSender(_session));

                // This handles a publish requested while Connect was in progress. The flag is
                // cleared first so the request runs once.
                if (_shouldPublishWhenConnected) {
                    logger.Trace($"WebRTCManager::InitNewSession(SessionIDs sessionIDs) will Publish now");
                    _shouldPublishWhenConnected = false;
                    Publish();
                } 

            } else {
                logger.Warn($"WebRTCManager did NOT connect");
            }

            // The response is returned whether or not the connection succeeded, so callers must
            // check DidConnect themselves.
            return response;
        }

        /**
         * Will do the Publish immediately - or when the IVideoCallManager has connected. If already connected - then the publish is done immediately. If not then once the IVideoCallManager has got the connection - then it does actually the publish.
         */
        public void PublishWhenConnected() {
            // Because _didConnect survives EndSession, a call after the session ended goes
            // straight to Publish, which then exits because _session is null.
            if (_didConnect) {
                logger.Trace($"WebRTCManager::PublishWhenConnected() will Publish now");
                Publish();
            } else {
                logger.Trace($"WebRTCManager::PublishWhenConnected() will Publish later");
                _shouldPublishWhenConnected = true;
            }
        }

        /**
         * This is only done by the IVideoCallManager that is the publisher and hosting the meeting.
         */
        private void Publish()
        {
            logger.Trace($"WebRTCManager::Publish()");

            // The lock covers only the request to the dispatcher. The body runs on the main thread
            // and holds the lock only if the dispatcher runs it inline. The true argument is
            // MvvmCross's maskExceptions flag.
            lock (_syncRoot)
            {
                try
                {
                    _mainThreadDispatcher.RequestMainThreadAction(() => {
                        // Checked again on the main thread, so an existing publisher makes
                        // repeated calls do nothing.
                        if (_publisher != null || _session == null)
                        {
                            logger.Warn($"WebRTCManager::Publish() exited due to _publisher != null || _session == null");
                            return;
                        }

                        _publisher = WebRTCFactory.CreatePublisher();
                        SubscribeForPublsherEvents(_publisher);

                        // Audio and video flags are applied before publishing, so the stream
                        // starts in the requested state.
                        if (_publisher.PublishAudio != IsAudioPublishingEnabled)
                            _publisher.PublishAudio = IsAudioPublishingEnabled;

                        if (_publisher.PublishVideo != IsVideoPublishingEnabled)
                            _publisher.PublishVideo = IsVideoPublishingEnabled;

                        _session.Publish(_publisher);

                        // Publisher_StreamCreated raises this event again with the same
                        // VideoStream once the stream exists, so handlers can see it twice.
                        OnLocaleStreamCreated(_publisher.VideoStream);

                        if (_publisher.PublishVideo != IsVideoPublishingEnabled)
                            _publisher.PublishVideo = IsVideoPublishingEnabled;
                    }, true);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"Exception occured in WebRTCManager.Publish");
                }
            }
        }

        /**
         * This is only done by an IVideoCallManager that is NOT the publisher - but something that receives video
         */
        private void Subscribe(object stream)
        {
            logger.Trace($"WebRTCManager::Subscribe(object stream)");

            lock (_syncRoot)
            {
                // Only one subscriber is kept per session. Streams reported later are ignored
                // until EndSession clears it.
                if (_subscriber != null || _session == null)
                {
                    logger.Trace($"WebRTCManager::Subscribe(object stream) exited due to _publisher != null || _session == null");
                    return;
                }

                _subscriber = WebRTCFactory.CreateSubscriber(stream);
                SubscribeForSubscriberEvents(_subscriber);

                // Flags are copied onto the new subscriber before it is attached, so it starts
                // with the current audio and video settings.
                if (_subscriber.SubscribeToAudio != IsAudioSubscriptionEnabled)
                    _subscriber.SubscribeToAudio = IsAudioSubscriptionEnabled;

                if (_subscriber.SubscribeToVideo != IsVideoSubscriptionEnabled)
                    _subscriber.SubscribeToVideo = IsVideoSubscriptionEnabled;

                _session.Subscribe(_subscriber);
            }
        }

        public void EndSession()
        {
            lock (_syncRoot)
            {
                try
                {
                    // Session events are unhooked before Disconnect, so a ConnectionEnded raised
                    // by the disconnect doesn't run EndSession again. Disconnect receives the
                    // publisher and subscriber while they are still alive; they are disposed
                    // afterwards.
                    _sessionTerminationIsInProgress = true;
                    MessageCentral?.Dispose();
                    MessageCentral = null;
                    if (_session != null)
                    {
                        SubscribeForSessionEvents(_session, false);

                        _session.Disconnect(_publisher, _subscriber);
                        _session.Dispose();
                        _session = null;
                    }

                    if (_publisher != null)
                    {
                        // Publishing is switched off before the publisher is unhooked and
                        // disposed.
                        if (_publisher.PublishAudio)
                            _publisher.PublishAudio = false;

                        if (_publisher.PublishVideo)
                            _publisher.PublishVideo = false;

                        SubscribeForPublsherEvents(_publisher, false);
                        _publisher.Dispose();
                        _publisher = null;
                    }

                    if (_subscriber != null)
                    {
                        // Audio and video are unsubscribed before the subscriber's handlers are
                        // removed and it is disposed.
                        if (_subscriber.SubscribeToAudio)
                            _subscriber.SubscribeToAudio = false;

                        if (_subscriber.SubscribeToVideo)
                            _subscriber.SubscribeToVideo = false;

                        SubscribeForSubscriberEvents(_subscriber, false);
                        _subscriber.Dispose();
                        _subscriber = null;
                    }

                    // Both destroyed events are raised even when no session, publisher or
                    // subscriber existed.
                    OnLocaleStreamDestroyed();
                    OnRemoteStreamDestroyed();

                    _sessionIDs = null;

                    // The publisher and subscriber are already null here, so these setters only
                    // raise OnVideoSubscriptionChanged for video flags that were true.
                    IsVideoPublishingEnabled = false;
                    IsAudioPublishingEnabled = false;

                    IsVideoSubscriptionEnabled = false;
                    IsAudioSubscriptionEnabled = false;
                    IsSubscriberVideoEnabled = false;

                    _subscriberConnected = false;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"Exception in EndSession");
                }
                finally
                {
                    // OnSessionEnded is raised even if teardown threw, and it runs while _syncRoot
                    // is still held.
                    _sessionTerminationIsInProgress = false;
                    OnSessionEnded();
                }
            }
        }

        public void SwapCamera()
        {
            // Does nothing when no publisher exists.
            if (_publisher == null)
                return;

            _publisher.CycleCamera();
        }

        protected void OnVideoPublishingChanged()
        {
            if (_publisher == null)
                return;

            // Setting the publisher's property only when it differs avoids needless writes. With
            // no publisher, the flag is just stored and applied when Publish creates one.
            if (_publisher.PublishVideo != IsVideoPublishingEnabled)
                _publisher.PublishVideo = IsVideoPublishingEnabled;
        }

        protected void OnAudioPublishingChanged()
        {
            if (_publisher == null)
                return;

            // Audio is written without a difference check, unlike the video handler above.
            _publisher.PublishAudio = _isAudioPublishingEnabled;
        }

        protected void OnAudioSubscriptionChanged()
        {
            if (_subscriber == null)
                return;

            // Only written when it differs. With no subscriber, the flag is applied later when
            // Subscribe creates one.
            if (_subscriber.SubscribeToAudio != IsAudioSubscriptionEnabled)
                _subscriber.SubscribeToAudio = IsAudioSubscriptionEnabled;
        }

        private void SubscribeForSessionEvents(ISession session, bool subscribe = true)
        {
            // Each hook method below handles both attaching and detaching through its subscribe
            // flag, and ignores null objects.
            if (session == null)
                return;

            if (subscribe)
            {
                session.ConnectionEnded += OnConnectionEnded;
                session.StreamStatusChanged += Session_StreamStatusChanged;
            }
            else
            {
                session.ConnectionEnded -= OnConnectionEnded;
                session.StreamStatusChanged -= Session_StreamStatusChanged;
            }
        }

        private void OnConnectionEnded(object sender, EventArgs e)
        {
            // When the remote side ends the connection, the whole session is torn down just as for
            // a local end.
            EndSession();
        }

        private void Session_StreamStatusChanged(object sender, SessionStreamStatusEventArgs e)
        {
            logger.Trace($"WebRTCManager::Session_StreamStatusChanged(object sender, SessionStreamStatusEventArgs e)");

            // A status without a stream raises both destroyed events but keeps the session and
            // subscriber, so a later stream is ignored while that subscriber exists.
            if (e.DidReceiveStream)
            {
                Subscribe(e.RemoteStream);
            }
            else
            {
                OnLocaleStreamDestroyed();
                OnRemoteStreamDestroyed();
            }
        }

        private void SubscribeForSubscriberEvents(ISubscriber subscriber, bool subscribe = true)
        {
            if (subscriber == null)
                return;

            if (subscribe)
            {
                subscriber.ConnectErrorStatus += Subscriber_ConnectErrorStatus;
                subscriber.ConnectStatus += Subscriber_ConnectStatus;
                subscriber.VideoStatus += Subscriber_VideoStatus;
                subscriber.AudioStatusChanged += Subscriber_AudioStatusChanged;
            }
            else
            {
                subscriber.ConnectErrorStatus -= Subscriber_ConnectErrorStatus;
                subscriber.ConnectStatus -= Subscriber_ConnectStatus;
                subscriber.VideoStatus -= Subscriber_VideoStatus;
                subscriber.AudioStatusChanged -= Subscriber_AudioStatusChanged;
            }
        }

        private void Subscriber_ConnectStatus(object sender, SubscriberConnectionStatusEventArgs e)
        {
            // A disconnect status is ignored here. A connect marks the subscriber connected,
            // publishes its stream, and can only turn the subscriber-video flag on.
            if (e.IsConnected)
            {
                lock (_syncRoot)
                {
                    if (_subscriber != null)
                    {
                        _subscriberConnected = true;
                        OnRemoteStreamCreated(_subscriber.VideoStream);
                        logger.Trace($"_subscriber.HasVideo={_subscriber.HasVideo}");
                        if (_subscriber.HasVideo)
                            IsSubscriberVideoEnabled = true;
                    }
                }
            }
        }

        private void Subscriber_ConnectErrorStatus(object sender, SubscriberConnectionErrorStatusEventArgs e)
        {
            logger.Trace($"Subscriber_ConnectErrorStatus");

            lock (_syncRoot)
            {
                // Errors are forwarded only while a subscriber exists; ones arriving after
                // EndSession are dropped.
                if (_subscriber != null)
                    OnConnectionErrorStatusChanged(e.ErrorCode, e.ErrorMessage);
            }
        }

        private void Subscriber_VideoStatus(object sender, SubscriberVideoStatusEventArgs e)
        {
            logger.Trace($"Subscriber_VideoStatus");

            if (e.IsVideoEnabled)
            {
                lock (_syncRoot)
                {
                    // Turning the flag on requires the subscriber to report HasVideo. Turning it
                    // off happens without the lock and without a subscriber check.
                    if (_subscriber?.HasVideo is true)
                        IsSubscriberVideoEnabled = true;
                }
            }
            else
            {
                IsSubscriberVideoEnabled = false;
            }
        }

        private void Subscriber_AudioStatusChanged(object sender, SubscriberAudioStatusEventArgs e)
        {
            // The audio status is forwarded unchanged to listeners.
            OnSubscriberAudioStatusChanged(e.AudioStatus);
        }

        private void SubscribeForPublsherEvents(IPublisher publisher, bool subscribe = true)
        {
            if (publisher == null)
                return;

            if (subscribe)
                publisher.StreamCreated += Publisher_StreamCreated;
            else
                publisher.StreamCreated -= Publisher_StreamCreated;
        }

        /// <summary>
        /// Reads _publisher rather than the sender, so it relies on the field still holding the
        /// publisher that raised the event.
        /// </summary>
        private void Publisher_StreamCreated(object sender, PublisherStreamCreatedEventArgs e)
        {
            OnPublishStarted();
            OnLocaleStreamCreated(_publisher.VideoStream);
        }
    }
}
