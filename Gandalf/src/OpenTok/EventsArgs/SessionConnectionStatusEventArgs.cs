/*
 * Event data carrying a session's connected state as a read-only flag set once.
 */
using System;

namespace Gandalf.OpenTok.EventsArgs
{
    public class SessionConnectionStatusEventArgs : EventArgs
    {
        public bool IsConnected { get; }

        public SessionConnectionStatusEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }
    }
}
