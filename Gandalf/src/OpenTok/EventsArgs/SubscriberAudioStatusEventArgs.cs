/*
 * Event data wrapping a subscriber's AudioStatus value, fixed when the event args are created.
 */
using System;

namespace Gandalf.OpenTok.EventsArgs
{
    public class SubscriberAudioStatusEventArgs : EventArgs
    {
        public AudioStatus AudioStatus { get; }

        public SubscriberAudioStatusEventArgs(AudioStatus audioStatus)
        {
            AudioStatus = audioStatus;
        }
    }
}
