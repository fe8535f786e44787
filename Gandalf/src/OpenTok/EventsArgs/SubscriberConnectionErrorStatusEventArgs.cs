/*
 * Event data for a subscriber connection error, pairing a numeric code with its message; both are
 * read-only after construction.
 */
using System;

namespace Gandalf.OpenTok.EventsArgs
{
    public class SubscriberConnectionErrorStatusEventArgs : EventArgs
    {
        public int ErrorCode { get; }
        public string ErrorMessage { get; }

        public SubscriberConnectionErrorStatusEventArgs(int errorCode, string errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }
    }
}
