/*
 * Wraps a native OpenTok subscriber for one stream behind ISubscriber. The constructor builds it
 * with fill scaling and attaches handlers that turn native connected and video enabled or disabled
 * callbacks into the wrapper's ConnectStatus and VideoStatus events. Audio and video subscription
 * flags, the stream's video flag and the rendering view are read through the SubscriberKit base
 * type. Dispose detaches the handlers before releasing the Java peer.
 */
using System;

namespace Gandalf.Droid
{
    public class OpenTokSubscriber : ISubscriber
    {
        public Com.Opentok.Android.Subscriber Subscriber { get; }

        /// <summary>
        /// The stream arrives as object and is cast to the native Stream, so any other type throws.
        /// The session's StreamStatusChanged event carries an object of this kind.
        /// </summary>
        public OpenTokSubscriber(object stream)
        {
            // Sets the renderer's video scale style to fill the view.
            Subscriber = new Com.Opentok.Android.Subscriber(Android.App.Application.Context, (Com.Opentok.Android.Stream)stream);
            ((Com.Opentok.Android.SubscriberKit)Subscriber).SetStyle("STYLE_VIDEO_SCALE", "STYLE_VIDEO_FILL");
            SubscribeToEvents(Subscriber);
        }
        public event EventHandler<OpenTok.EventsArgs.SubscriberConnectionStatusEventArgs> ConnectStatus;

        public event EventHandler<OpenTok.EventsArgs.SubscriberVideoStatusEventArgs> VideoStatus;

        public event EventHandler<OpenTok.EventsArgs.SubscriberConnectionErrorStatusEventArgs> ConnectErrorStatus;

        public event EventHandler<OpenTok.EventsArgs.SubscriberAudioStatusEventArgs> AudioStatusChanged;

        public bool SubscribeToAudio
        {
            get { return ((Com.Opentok.Android.SubscriberKit)Subscriber).SubscribeToAudio; }
            set { ((Com.Opentok.Android.SubscriberKit)Subscriber).SubscribeToAudio = value; }
        }

        public bool SubscribeToVideo
        {
            get { return ((Com.Opentok.Android.SubscriberKit)Subscriber).SubscribeToVideo; }
            set { ((Com.Opentok.Android.SubscriberKit)Subscriber).SubscribeToVideo = value; }
        }

        /// <summary>
        /// Reports false when no stream is attached, checking for null before reading HasVideo.
        /// </summary>
        public bool HasVideo
        {
            get
            {
                return ((Com.Opentok.Android.SubscriberKit)Subscriber).Stream != null &&
                       ((Com.Opentok.Android.SubscriberKit)Subscriber).Stream.HasVideo;
            }
        }

        /// <summary>
        /// Returns the native renderer view typed as object, for the caller to host.
        /// </summary>
        public object VideoStream => ((Com.Opentok.Android.SubscriberKit)Subscriber).View;

        public void Dispose()
        {
            // Handlers are removed before the Java peer is released so later native callbacks no
            // longer reach this wrapper.
            SubscribeToEvents(Subscriber, false);
            ((Java.Lang.Object)Subscriber).Dispose();
        }

        /// <summary>
        /// Attaches or removes the three native handlers in mirrored blocks, so Dispose undoes
        /// exactly what the constructor added.
        /// </summary>
        private void SubscribeToEvents(Com.Opentok.Android.Subscriber subscriber, bool attachToEvents = true)
        {
            if (attachToEvents)
            {
                ((Com.Opentok.Android.SubscriberKit)subscriber).Connected += OnConnected;
                ((Com.Opentok.Android.SubscriberKit)subscriber).VideoEnabled += OnVideoEnabled;
                ((Com.Opentok.Android.SubscriberKit)subscriber).VideoDisabled += OnVideoDisabled;
            }
            else
            {
                ((Com.Opentok.Android.SubscriberKit)subscriber).Connected -= OnConnected;
                ((Com.Opentok.Android.SubscriberKit)subscriber).VideoEnabled -= OnVideoEnabled;
                ((Com.Opentok.Android.SubscriberKit)subscriber).VideoDisabled -= OnVideoDisabled;
            }
        }

        private void OnConnected(object sender, Com.Opentok.Android.SubscriberKit.ConnectedEventArgs e)
        {
            ConnectStatus?.Invoke(this, new OpenTok.EventsArgs.SubscriberConnectionStatusEventArgs(true));
        }

        /// <summary>
        /// VideoEnabled and VideoDisabled both feed VideoStatus, with true and false respectively.
        /// </summary>
        private void OnVideoEnabled(object sender, Com.Opentok.Android.SubscriberKit.VideoEnabledEventArgs e)
        {
            VideoStatus?.Invoke(this, new OpenTok.EventsArgs.SubscriberVideoStatusEventArgs(true));
        }

        private void OnVideoDisabled(object sender, Com.Opentok.Android.SubscriberKit.VideoDisabledEventArgs e)
        {
            VideoStatus?.Invoke(this, new OpenTok.EventsArgs.SubscriberVideoStatusEventArgs(false));
        }
    }
}
