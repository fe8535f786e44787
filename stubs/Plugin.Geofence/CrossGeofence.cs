// Stand-in for Plugin.Geofence: CrossGeofence and its region monitor, which keeps the regions started and raises entered/exited when the host reports a position.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.Geofence
{
    public static class CrossGeofence
    {
        static readonly GeofenceMonitor monitor = new GeofenceMonitor();

        public static IGeofence Current => monitor;

        /// <summary>The app's listener, which hears of every region and location change.</summary>
        public static IGeofenceListener GeofenceListener { get; private set; }

        public static GeofencePriority GeofencePriority { get; set; } = GeofencePriority.BalancedPower;

        public static bool RequestNotificationPermission { get; set; } = true;

        public static void Initialize<T>() where T : IGeofenceListener, new()
        {
            GeofenceListener = new T();
            GeofenceListener.OnAppStarted();
        }

        /// <summary>Host/test: whether the phone's location service is on (it is by default).</summary>
        public static bool LocationEnabled { get; set; } = true;

        /// <summary>Host/test: the phone is now at this position; every region it entered or left raises its transition.</summary>
        public static void ReportLocation(double latitude, double longitude, double accuracy = 0)
            => monitor.Report(new GeofenceLocation { Latitude = latitude, Longitude = longitude, Accuracy = accuracy, Date = DateTime.Now });

        sealed class GeofenceMonitor : IGeofence
        {
            const double EarthRadiusMetres = 6371000;

            readonly object gate = new object();
            readonly Dictionary<string, GeofenceCircularRegion> regions = new Dictionary<string, GeofenceCircularRegion>();
            readonly HashSet<string> inside = new HashSet<string>();

            public IReadOnlyDictionary<string, GeofenceCircularRegion> Regions
            {
                get { lock (gate) return new Dictionary<string, GeofenceCircularRegion>(regions); }
            }

            public bool IsMonitoring { get { lock (gate) return regions.Count > 0; } }

            public GeofenceLocation LastKnownLocation { get; private set; }

            public void StartMonitoring(GeofenceCircularRegion region) => StartMonitoring(new[] { region });

            /// <summary>A region started while the phone is already inside it reports an entry at once.</summary>
            public void StartMonitoring(IList<GeofenceCircularRegion> newRegions)
            {
                var results = new List<GeofenceResult>();
                lock (gate)
                {
                    foreach (var region in newRegions)
                    {
                        regions[region.Id] = region;
                        inside.Remove(region.Id);
                        if (LastKnownLocation != null)
                            results.AddRange(Evaluate(region, LastKnownLocation));
                    }
                }
                foreach (var region in newRegions)
                    GeofenceListener?.OnMonitoringStarted(region.Id);
                Raise(results);
            }

            public void StopMonitoring(string regionIdentifier)
            {
                bool removed;
                lock (gate)
                {
                    removed = regions.Remove(regionIdentifier);
                    inside.Remove(regionIdentifier);
                }
                if (removed)
                    GeofenceListener?.OnMonitoringStopped(regionIdentifier);
            }

            public void StopMonitoringAllRegions()
            {
                lock (gate)
                {
                    regions.Clear();
                    inside.Clear();
                }
                GeofenceListener?.OnMonitoringStopped();
            }

            /// <summary>
            /// Answers at once from the settable LocationEnabled flag, which is true unless a test
            /// sets it otherwise, where Plugin.Geofence asks the platform's location service.
            /// </summary>
            public void IsLocationEnabled(Action<bool> returnAction) => returnAction(LocationEnabled);

            public void Report(GeofenceLocation location)
            {
                var results = new List<GeofenceResult>();
                lock (gate)
                {
                    LastKnownLocation = location;
                    foreach (var region in regions.Values)
                        results.AddRange(Evaluate(region, location));
                }
                GeofenceListener?.OnLocationChanged(location);
                Raise(results);
            }

            IEnumerable<GeofenceResult> Evaluate(GeofenceCircularRegion region, GeofenceLocation location)
            {
                // Inside or outside is decided here from each reported position, by a haversine
                // distance from the region's centre compared with its radius in metres, where
                // Plugin.Geofence leaves transitions to the platform's own geofencing service.
                bool isInside = DistanceMetres(region.Latitude, region.Longitude, location.Latitude, location.Longitude) <= region.Radius;
                bool wasInside = inside.Contains(region.Id);
                if (isInside == wasInside)
                    yield break;
                if (isInside) inside.Add(region.Id); else inside.Remove(region.Id);
                if (isInside ? region.NotifyOnEntry : region.NotifyOnExit)
                {
                    yield return new GeofenceResult
                    {
                        RegionId = region.Id,
                        Transition = isInside ? GeofenceTransition.Entered : GeofenceTransition.Exited,
                        Latitude = location.Latitude,
                        Longitude = location.Longitude,
                    };
                }
            }

            static void Raise(IEnumerable<GeofenceResult> results)
            {
                foreach (var result in results.ToList())
                    GeofenceListener?.OnRegionStateChanged(result);
            }

            static double DistanceMetres(double lat1, double lon1, double lat2, double lon2)
            {
                double ToRad(double deg) => deg * Math.PI / 180;
                var dLat = ToRad(lat2 - lat1);
                var dLon = ToRad(lon2 - lon1);
                var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(ToRad(lat1)) * Math.Cos(ToRad(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
                return EarthRadiusMetres * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            }
        }
    }
}
