/*
 * Local media publisher with audio and video toggles, a camera switch and a stream-created event;
 * it is disposable.
 */
using System;
using Gandalf.OpenTok.EventsArgs;

namespace Gandalf
{
    public interface IPublisher : IDisposable
    {
        bool PublishAudio { get; set; }
        bool PublishVideo { get; set; }

        object VideoStream { get;  }

        void CycleCamera();

        event EventHandler<PublisherStreamCreatedEventArgs> StreamCreated;
    }
}
