// Stand-in for Plugin.Geofence: the region, result, location and listener types of the geofence plugin.
using System;
using System.Collections.Generic;

namespace Plugin.Geofence
{
    public enum GeofenceTransition
    {
        Entered,
        Exited,
        Stayed,
        Unknown,
    }

    public enum GeofencePriority
    {
        HighAccuracy,
        BalancedPower,
        LowPower,
        NoPower,
    }

    public class GeofenceLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Accuracy { get; set; }
        public DateTime Date { get; set; } = DateTime.Now;
    }

    /// <summary>A transition of one region, with the position that caused it.</summary>
    public class GeofenceResult
    {
        public string RegionId { get; set; }
        public GeofenceTransition Transition { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public override string ToString() => $"{RegionId}: {Transition} at {Latitude}, {Longitude}";
    }

    /// <summary>A circle (radius in metres) to watch for entries and exits.</summary>
    public class GeofenceCircularRegion
    {
        public GeofenceCircularRegion(string id, double centerLatitude, double centerLongitude, double radius,
            bool notifyOnEntry = true, bool notifyOnExit = true, bool notifyOnStay = false, bool showNotification = true,
            bool persistent = true, bool showEntryNotification = true, bool showExitNotification = true, bool showStayNotification = true)
        {
            Id = id;
            Latitude = centerLatitude;
            Longitude = centerLongitude;
            Radius = radius;
            NotifyOnEntry = notifyOnEntry;
            NotifyOnExit = notifyOnExit;
            NotifyOnStay = notifyOnStay;
            ShowNotification = showNotification;
            Persistent = persistent;
            ShowEntryNotification = showEntryNotification;
            ShowExitNotification = showExitNotification;
            ShowStayNotification = showStayNotification;
        }

        public string Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Radius { get; set; }
        public bool NotifyOnEntry { get; set; }
        public bool NotifyOnExit { get; set; }
        public bool NotifyOnStay { get; set; }
        public bool ShowNotification { get; set; }
        public bool Persistent { get; set; }
        public bool ShowEntryNotification { get; set; }
        public bool ShowExitNotification { get; set; }
        public bool ShowStayNotification { get; set; }
        public string NotificationEntryMessage { get; set; }
        public string NotificationExitMessage { get; set; }
        public string NotificationStayMessage { get; set; }

        public override string ToString() => $"Region {Id} ({Latitude}, {Longitude}) r={Radius} m";
    }

    public interface IGeofenceListener
    {
        void OnMonitoringStarted(string identifier);
        void OnMonitoringStopped();
        void OnMonitoringStopped(string identifier);
        void OnRegionStateChanged(GeofenceResult result);
        void OnError(string error);
        void OnLocationChanged(GeofenceLocation location);
        void OnAppStarted();
    }

    public interface IGeofence
    {
        IReadOnlyDictionary<string, GeofenceCircularRegion> Regions { get; }
        bool IsMonitoring { get; }
        GeofenceLocation LastKnownLocation { get; }
        void StartMonitoring(GeofenceCircularRegion region);
        void StartMonitoring(IList<GeofenceCircularRegion> regions);
        void StopMonitoring(string regionIdentifier);
        void StopMonitoringAllRegions();
        void IsLocationEnabled(Action<bool> returnAction);
    }
}
