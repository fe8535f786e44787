/*
 * Event data carrying one Position value.
 */
using System;
using Gandalf.Location.Legacy;

namespace Gandalf.Location
{
    public class PositionChangedEventArgs : EventArgs
    {
        public Position Position { get; set; }
    }
}
