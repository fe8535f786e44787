/*
 * Event data reporting whether a stream arrived, plus the remote stream as an untyped object that
 * receivers must cast.
 */
using System;

namespace Gandalf.OpenTok.EventsArgs
{
    public class SessionStreamStatusEventArgs : EventArgs
    {
        public bool DidReceiveStream { get; }
		public object RemoteStream { get; }

        public SessionStreamStatusEventArgs(bool didReceiveStream, object remoteStream)
        {
            DidReceiveStream = didReceiveStream;
            RemoteStream = remoteStream;
        }
    }
}
