/*
 * Event data telling whether a subscriber's video is enabled, fixed at construction time.
 */
using System;

namespace Gandalf.OpenTok.EventsArgs
{
    public class SubscriberVideoStatusEventArgs : EventArgs
    {
        public bool IsVideoEnabled { get; }

        public SubscriberVideoStatusEventArgs(bool isVideoEnabled)
        {
            IsVideoEnabled = isVideoEnabled;
        }
    }
}
