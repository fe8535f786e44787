/*
 * Event data wrapping a location update from the geofence plugin.
 */
using System;
using Plugin.Geofence;

namespace Gandalf.Location
{
    public class LocationChangedEventArgs : EventArgs
    {
        public GeofenceLocation Location { get; set; }
    }
}
