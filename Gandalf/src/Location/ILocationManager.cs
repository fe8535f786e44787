/*
 * Central location service. It raises events for errors, positions, locations, geofence region
 * changes and connectivity, and exposes the geofence and connectivity objects. The Geo methods are
 * entry points for geofence results, location updates and errors. StartListening, StopListening
 * and the monitoring methods control which circular regions, keyed by string id, are tracked.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gandalf.Location.Legacy;
using Microsoft.Maui.Networking;
using Plugin.Geofence;

namespace Gandalf.Location;

public interface ILocationManager
{
    event EventHandler<ErrorChangedEventArgs> ErrorChanged;

    event EventHandler<PositionChangedEventArgs> PositionChanged;

    event EventHandler<LocationChangedEventArgs> LocationChanged;

    event EventHandler<RegionChangedEventArgs> RegionChanged;

    event EventHandler<ConnectivityChangedEventArgs> ConnectionChangedChanged;

    IGeofence Fence { get; }

    IConnectivity Connectivity { get; }

    bool IsInternetConnectedAndGeolocationEnabled { get; }
    bool IsGeolocationEnabled { get; }

    void GeoRegionStateChanged(GeofenceResult e);

    void GeoLocationChanged(GeofenceLocation location);

    void GeoErrorChanged(string error);

    /// <summary>
    /// This takes an int id, while GetRegions and StopMonitoring key regions by string, so callers
    /// must use the text form of the id there.
    /// </summary>
    GeofenceCircularRegion CreateGeoFenceregion(int id, double latitude, double longitude);

    void StartListening();

    void StopListening();

    Task<Position> GetPosAsync();

    IReadOnlyDictionary<string, GeofenceCircularRegion> GetRegions();

    void BroadcastLocalNotifications(bool status);

    /// <summary>
    /// Stops monitoring the region with the specified id.
    /// </summary>
    /// <param name="id">Identifier of the region to stop monitoring.</param>
    void StopMonitoring(string id);

    void StartMonitoringAllRegions(GeofenceCircularRegion[] regions);

    void StartMonitoringRegion(GeofenceCircularRegion region);

    void StopMonitoringAllRegions();

    /// <summary>
    /// Monitoring state is exposed as a method here, not as a property.
    /// </summary>
    bool IsMonitoring();
}
