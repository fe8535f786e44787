/*
 * Gathers three sources into one set of events: a location watcher for continuous positions, the
 * geofence plugin for region transitions and monitoring, and the MAUI connectivity service.
 * Callbacks such as GeoRegionStateChanged, GeoLocationChanged and GeoErrorChanged wrap their input
 * in event args and raise the matching event. The constructor subscribes to connectivity changes,
 * and each change fetches a one-off position before ConnectionChangedChanged is raised. Regions
 * get a fixed radius and are started or stopped through the plugin instance that Fence returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.Location.Legacy;
using Plugin.Geofence;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using MvvmCross.Plugin.Location;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;

namespace Gandalf.Location
{
    public class LocationManager : ILocationManager
    {
        /// <summary>
        /// Radius passed to every region made by CreateGeoFenceregion.
        /// </summary>
        public const double RegionRadius = 50d;
        public const double RegionAvoidConflictingRadius = 150d;
		protected readonly ICrossPlatformPermissions _crossPlatformPermissions;
        private readonly IMvxLocationWatcher _locationWatcher;

        public event EventHandler<ErrorChangedEventArgs> ErrorChanged;
        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        public event EventHandler<LocationChangedEventArgs> LocationChanged;
        public event EventHandler<RegionChangedEventArgs> RegionChanged;
        /// <summary>
        /// Raised on each connectivity change with the network state and, when one could be read, a
        /// position.
        /// </summary>
        public event EventHandler<ConnectivityChangedEventArgs> ConnectionChangedChanged;


        public IGeofence Fence
        {
            get
            {
                // Set on each access, before the plugin instance is returned.
                CrossGeofence.RequestNotificationPermission = false;
                return CrossGeofence.Current;
            }
        }

        public IConnectivity Connectivity
        {
            get { return Microsoft.Maui.Networking.Connectivity.Current; }
        }

        public LocationManager(ICrossPlatformPermissions crossPlatformPermissions, IMvxLocationWatcher locationWatcher)
        {
            _crossPlatformPermissions = crossPlatformPermissions ?? throw new ArgumentNullException(nameof(crossPlatformPermissions));
            // Unlike the permissions dependency this is not null-checked; the listening methods
            // and geolocation properties depend on it.
            _locationWatcher = locationWatcher;
            // From here on, each connectivity change runs Connectivity_ConnectivityChanged.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        public void GeoRegionStateChanged(GeofenceResult result)
        {
            if (result == null)
            {
                Logger.Warn("GeoLocationChanged - location is NULL");
            }

            Logger.Trace("GeoRegionStateChanged  : {0} -> {1}, {2}  ", result.Transition, result.Latitude, result.Longitude);

            GeofenceCircularRegion handleRegion;

            // Transitions for ids missing from the plugin's region dictionary are ignored; known
            // ones raise RegionChanged with both the result and the region.
            if (Fence.Regions.TryGetValue(result.RegionId, out handleRegion))
            {
                var args = new RegionChangedEventArgs
                {
                    Result = result,
                    Region = handleRegion
                };
                RegionChanged.Raise(this, args);
            }
        }

        public void OnRegionChanged(RegionChangedEventArgs args)
        {
            RegionChanged.Raise(this, args);
        }

        #region Position/Geofence/Location changed events

        public void GeoLocationChanged(GeofenceLocation location)
        {
            if (location == null)
            {
                Logger.Warn("GeoLocationChanged - location is NULL");
            }
            

            // The event is raised even for a null location; the warning above only logs it.
            LocationChangedEventArgs args = new LocationChangedEventArgs() { Location = location };
            OnLocationChanged(args);
        }

        public void OnLocationChanged(LocationChangedEventArgs args)
        {
        	LocationChanged.Raise(this, args);
        }

        public void GeoErrorChanged(string error)
        {
            var args = new ErrorChangedEventArgs() { Status = error };
            Logger.Warn("GeoErrorChanged: {0}", error);

            OnErrorChanged(args);
        }

        public void OnErrorChanged(ErrorChangedEventArgs args)
        {
        	ErrorChanged.Raise(this, args);
        }

        /// <summary>
        /// async void because it is an event handler; the event is raised only after GetPosAsync
        /// finishes, and Location stays null when no position was read.
        /// </summary>
        public async void Connectivity_ConnectivityChanged(object sender, Microsoft.Maui.Networking.ConnectivityChangedEventArgs e)
        {
            var con = new ConnectivityChangedEventArgs();

            var pos = await GetPosAsync();

            if (pos != null)
            {
                con.Location = new GeofenceLocation() { Latitude = pos.Latitude, Longitude = pos.Longitude };
            }
            // Only full internet access counts as connected, so ConstrainedInternet or Local give
            // false.
            con.IsConnected = (e.NetworkAccess == NetworkAccess.Internet);

            OnConnectionChanged(con);
        }

        public GeofenceCircularRegion CreateGeoFenceregion(int id, double latitude, double longitude)
        {
            // The region id is the integer's text, which is the key later looked up in
            // Fence.Regions; each region gets RegionRadius and the localized entry message.
            var region = new GeofenceCircularRegion(
                id.ToString(),
                latitude,
                longitude,
                RegionRadius,
                true,
                true,
                false, false, false, false, false, false)
            {
                NotificationEntryMessage = Resources.Strings.FavoriteEnteredRegionLocalNotification
            };
            return region;
        }

        public void OnConnectionChanged(ConnectivityChangedEventArgs args)
        {
            ConnectionChangedChanged.Raise(this, args);
        }

        #endregion

        #region Start/Stop position
        public void StartListening()
        {
            // An already running watcher is left alone, so repeated calls neither restart it nor
            // change its options.
            if (_locationWatcher.Started)
            {
                return;
            }
            else
            {
                // Fine accuracy in background mode, updating every 2 s or after 15 m of movement;
                // each fix raises PositionChanged and each error goes through GeoErrorChanged as
                // its code text.
                _locationWatcher.Start(new MvxLocationOptions
                {
                    Accuracy = MvxLocationAccuracy.Fine,
                    TrackingMode = MvxLocationTrackingMode.Background,
                    TimeBetweenUpdates = TimeSpan.FromSeconds(2),
                    MovementThresholdInM = 15.0
                },
                    (newLocation) =>
                    {
                        OnPositionChanged(new PositionChangedEventArgs() { Position = new Position(newLocation) });
                    },
                    (error) =>
                    {
                        GeoErrorChanged(error.Code.ToString());
                    }
                    );
            }
        }

        public void StopListening()
        {
            if (!_locationWatcher.Started)
            {
                return;
            }
            else
            {
                _locationWatcher.Stop();
            }
        }

        public void OnPositionChanged(PositionChangedEventArgs args)
        {
        	PositionChanged.Raise(this, args);
        }
        #endregion

        public async Task<Position> GetPosAsync()
        {
			// Requires the LocationAlways permission; any other status returns null at once.
			PermissionStatus status = await _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.LocationAlways);

			if (status != PermissionStatus.Granted) 
			{
				return null;
			}

            try
            {
                // High accuracy with a 1 s timeout; a timeout or other failure is caught, logged
                // and turned into null.
                var request = new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(1));
                var location = await Geolocation.Default.GetLocationAsync(request);

                return location.ToPosition();
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Unable to get location, may need to increase timeout");
                return null;

            }
        }

        public bool IsInternetConnectedAndGeolocationEnabled
        {
            // True only when there is full internet access and the watcher reports geolocation
            // enabled.
            get { return Connectivity.NetworkAccess == NetworkAccess.Internet && _locationWatcher.IsGeolocationEnabled; }
        }

        public bool IsGeolocationEnabled
        {
            get { return _locationWatcher.IsGeolocationEnabled; }
        }

        public IReadOnlyDictionary<string, GeofenceCircularRegion> GetRegions()
        {
            return Fence.Regions;
        }

        public void BroadcastLocalNotifications(bool status)
        {
            // With no regions nothing is stopped or restarted.
            if (!Fence.Regions.Any())
            {
                return;
            }

            // Copies the regions into a new dictionary so the region objects are held apart from
            // Fence.Regions while all monitoring stops and restarts.
            var regions = Fence.Regions
                .ToDictionary(i => i.Key, i => i.Value);
            StopMonitoringAllRegions();
            var regionsArray = regions.Values.ToArray();
            foreach (var region in regionsArray)
            {
                // The flag is set while monitoring is stopped, and the regions are then started
                // again with it.
                region.ShowNotification = status;
            }
            StartMonitoringAllRegions(regionsArray);

        }

        public void StopMonitoring(string id)
        {
            try
            {
                // Exceptions from the plugin are caught and discarded without logging.
                Fence.StopMonitoring(id);
            }
            catch (Exception)
            {

            }
        }

        public void StartMonitoringAllRegions(GeofenceCircularRegion[] regions)
        {
            // An empty array returns before any logging or location query.
            if (!regions.Any())
            {
                return;
            }
            Logger.Trace("StartMonitoringRegions : {0}", String.Join("; ", regions.Select(r => r.ToString())));
            // Monitoring starts inside the plugin's callback and only when it reports location
            // enabled, so the method may return before monitoring begins.
            Fence.IsLocationEnabled((enabled) =>
            {
                if (enabled)
                {
                    Fence.StartMonitoring(regions);
                }
            });
        }

        public void StartMonitoringRegion(GeofenceCircularRegion region)
        {
            Logger.Trace("StartMonitoringRegion : {0}", region);
            Fence.IsLocationEnabled((enabled) =>
            {
                if (enabled)
                {
                    Fence.StartMonitoring(region);
                }
            });
        }

        public void StopMonitoringAllRegions()
        {
            try
            {
                Fence.StopMonitoringAllRegions();
            }
            catch (Exception)
            {

            }
        }
        public bool IsMonitoring()
        {
            // Reads the plugin instance directly, not through Fence, so the notification flag is
            // not set here.
            return CrossGeofence.Current.IsMonitoring;
        }

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<LocationManager>();
    }
}
