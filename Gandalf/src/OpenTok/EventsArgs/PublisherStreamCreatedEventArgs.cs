/*
 * Event data with no payload; the event itself is the signal.
 */
using System;

namespace Gandalf.OpenTok.EventsArgs
{
    public class PublisherStreamCreatedEventArgs : EventArgs
    {
        public PublisherStreamCreatedEventArgs()
        {
        }
    }
}
