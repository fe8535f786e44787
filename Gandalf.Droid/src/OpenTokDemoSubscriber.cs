/*
 * Placeholder subscriber for loop testing that ignores the stream it is given, reports audio and
 * video as present and enabled, and never raises any of its four status events.
 */
using Gandalf.OpenTok.EventsArgs;
using System;

namespace Gandalf.Droid
{

    public class OpenTokDemoSubscriber : ISubscriber
    {
        private global::Android.Widget.VideoView videoView;

        public OpenTokDemoSubscriber(object stream)
        {
        }

        #region ISubscriber Property Implementation

        public event EventHandler<SubscriberConnectionStatusEventArgs> ConnectStatus;
        public event EventHandler<SubscriberVideoStatusEventArgs> VideoStatus;
        public event EventHandler<SubscriberConnectionErrorStatusEventArgs> ConnectErrorStatus;
        public event EventHandler<SubscriberAudioStatusEventArgs> AudioStatusChanged;
        public bool SubscribeToAudio { get => true; set { } }
        public bool SubscribeToVideo { get => true; set { } }
        public bool HasVideo => true;
        #endregion

        #region Droid Implementation

        /// <summary>
        /// Always null because videoView is never assigned, so code that displays this stream gets
        /// no view.
        /// </summary>
        public object VideoStream => videoView;
        #endregion


        #region IDisposable Support
        public void Dispose()
        {

        }

        #endregion
    }


}
