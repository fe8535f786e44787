/*
 * Event data carrying a subscriber's connected state as a read-only flag set at construction.
 */
using System;

namespace Gandalf.OpenTok.EventsArgs
{
    public class SubscriberConnectionStatusEventArgs : EventArgs
    {
        public bool IsConnected { get; }

        public SubscriberConnectionStatusEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }
    }
}
