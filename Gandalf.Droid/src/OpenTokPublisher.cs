/*
 * Wraps a native OpenTok Android publisher that is created in the constructor. Audio, video and
 * camera switching are passed straight through, and the native StreamCreated event is re-raised
 * with the app's own event args. Dispose tears down the native publisher before releasing the
 * binding object.
 */
using Android.Media;
using Android.Views;
using Gandalf.OpenTok.EventsArgs;
using System;

namespace Gandalf.Droid
{
    public class OpenTokPublisher : IPublisher
    {

        #region Constructors

        public OpenTokPublisher()
        {
            // Named with the current tick count as a string, and captures at medium resolution and
            // 15 frames per second.
            Publisher = new Com.Opentok.Android.Publisher(global::Android.App.Application.Context,
                                                          Environment.TickCount.ToString(),
                                                          Com.Opentok.Android.Publisher.CameraCaptureResolution.Medium,
                                                          Com.Opentok.Android.Publisher.CameraCaptureFrameRate.Fps15);

            // Sets the scaling style so the video fills its view.
            Publisher.SetStyle("STYLE_VIDEO_SCALE", "STYLE_VIDEO_FILL");

            SubscribeToEvents(this.Publisher);
        }

        #endregion

        #region IPublisher Implementation

        public bool PublishAudio { get => Publisher.PublishAudio; set => Publisher.PublishAudio = value; }
        public bool PublishVideo { get => Publisher.PublishVideo; set => Publisher.PublishVideo = value; }
        public event EventHandler<PublisherStreamCreatedEventArgs> StreamCreated;

        public void CycleCamera()
        {
            Publisher.CycleCamera();
        }

        #endregion

        #region Droid Implementation

        public object VideoStream => Publisher.View;

        public Com.Opentok.Android.Publisher Publisher { get; }

        #endregion


        #region IDisposable Support

        public void Dispose()
        {
            // Stops and destroys native capture first, then detaches the handler, and releases the
            // binding object last because the earlier calls still use it.
            Publisher.OnStop();
            Publisher.Destroy();
            SubscribeToEvents(Publisher, false);
            Publisher.Dispose();
        }



        /// <summary>
        /// Passing false removes the handler, so one method both wires and unwires StreamCreated.
        /// </summary>
        private void SubscribeToEvents(Com.Opentok.Android.Publisher publisher, bool attachToEvents = true)
        {
            if (attachToEvents)
                publisher.StreamCreated += OnStreamCreated;
            else
                publisher.StreamCreated -= OnStreamCreated;
        }

        private void OnStreamCreated(object sender, Com.Opentok.Android.PublisherKit.StreamCreatedEventArgs e)
        {
            // The native event details are dropped; subscribers learn only that a stream was
            // created, with this wrapper as sender.
            StreamCreated?.Invoke(this, new PublisherStreamCreatedEventArgs());
        }

        #endregion

    }
}
