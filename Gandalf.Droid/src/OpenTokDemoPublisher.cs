/*
 * Placeholder publisher for loop testing: it captures nothing, reports audio and video as always
 * on, ignores the setters and CycleCamera, and never raises StreamCreated.
 */
using Android.Media;
using Android.Views;
using Android.Widget;
using Gandalf.OpenTok.EventsArgs;
using System;

namespace Gandalf.Droid
{
    public class OpenTokDemoPublisher : IPublisher
    {
        private VideoView videoView;

        #region Constructors

        public OpenTokDemoPublisher()
        {
        }

        #endregion

        #region IPublisher Implementation

        public bool PublishAudio { get => true; set { } }
        public bool PublishVideo { get => true; set { } }
        public event EventHandler<PublisherStreamCreatedEventArgs> StreamCreated;

        public void CycleCamera()
        {
        }

        #endregion

        #region Droid Implementation

        /// <summary>
        /// videoView is never assigned, so this returns null, and Publisher is likewise always
        /// null.
        /// </summary>
        public object VideoStream => videoView;

        public Com.Opentok.Android.Publisher Publisher { get; }

        #endregion


        #region IDisposable Support

        public void Dispose()
        {
        }

        #endregion

    }
}
