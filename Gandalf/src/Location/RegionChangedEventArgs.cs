/*
 * Event data pairing a geofence transition result with its circular region.
 */
using System;
using Plugin.Geofence;

namespace Gandalf.Location
{
    public class RegionChangedEventArgs : EventArgs
    {
        public GeofenceResult Result { get; set; }
        public GeofenceCircularRegion Region { get; set; }
    }
}
