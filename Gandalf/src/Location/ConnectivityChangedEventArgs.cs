/*
 * Event data carrying a connectivity flag together with the geofence location reported with it.
 */
using System;
using Plugin.Geofence;

namespace Gandalf.Location
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
        public GeofenceLocation Location { get; set; }
    }
}
