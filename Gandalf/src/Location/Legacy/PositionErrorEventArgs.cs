/*
 * Event data holding a GeolocationError; unlike GeolocationException, it accepts any value without
 * validation.
 */
using System;

namespace Gandalf.Location.Legacy
{
    public class PositionErrorEventArgs : EventArgs
    {
        public PositionErrorEventArgs(GeolocationError error)
        {
            this.Error = error;
        }

        public GeolocationError Error { get; private set; }
    }
}
