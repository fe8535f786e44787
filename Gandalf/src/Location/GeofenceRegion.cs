/*
 * Settable description of a circular geofence: center, radius, which transitions to report,
 * per-transition notification texts and flags, a stay threshold and a persistence flag.
 * StayedInThresholdDuration is a public field rather than a property.
 */
using System;

namespace Gandalf.Location
{
    public class GeofenceRegion
    {
        public string Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Radius { get; set; }
        public bool NotifyOnEntry { get; set; }
        public bool NotifyOnStay { get; set; }
        public bool NotifyOnExit { get; set; }

        public string NotificationEntryMessage { get; set; }
        public string NotificationExitMessage { get; set; }
        public string NotificationStayMessage { get; set; }

        public TimeSpan StayedInThresholdDuration;

        public bool Persistent { get; set; }

        public bool ShowNotification { get; set; }
        public bool ShowEntryNotification { get; set; }
        public bool ShowExitNotification { get; set; }
        public bool ShowStayNotification { get; set; }
    }
}
