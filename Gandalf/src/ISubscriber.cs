/*
 * Remote stream receiver with audio and video subscription toggles and read-only HasVideo and
 * VideoStream. Four events report connection, video, connection error and audio status. It is
 * disposable.
 */
using System;
using Gandalf.OpenTok.EventsArgs;

namespace Gandalf
{
    public interface ISubscriber : IDisposable
    {
        bool SubscribeToAudio { get; set; }
        bool SubscribeToVideo { get; set; }

        bool HasVideo { get; }

        object VideoStream { get;  }

        event EventHandler<SubscriberConnectionStatusEventArgs> ConnectStatus;
        event EventHandler<SubscriberVideoStatusEventArgs> VideoStatus;
        event EventHandler<SubscriberConnectionErrorStatusEventArgs> ConnectErrorStatus;
        event EventHandler<SubscriberAudioStatusEventArgs> AudioStatusChanged;
    }
}
