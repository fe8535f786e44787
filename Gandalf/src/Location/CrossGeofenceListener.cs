/*
 * Receives callbacks from the geofence plugin and forwards region transitions, errors and location
 * updates to the ILocationManager singleton. Each forwarded callback is moved onto the main thread
 * through the MvvmCross dispatcher. Constructing an instance sets the plugin's priority to
 * balanced power. Monitoring start and stop callbacks are only written to the trace log.
 */
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using Plugin.Geofence;
using CyveZo.App.Common.Logging;

namespace Gandalf.Location
{
    public class CrossGeofenceListener : IGeofenceListener
    {
        public CrossGeofenceListener()
        {
            Init();
        }

        private void Init()
        {
            CrossGeofence.GeofencePriority = GeofencePriority.BalancedPower;
        }

        /// <summary>
        /// Resolved on every access; when no dispatcher is registered this yields null, and the ?.
        /// calls below then drop the callback, so nothing reaches the location manager.
        /// </summary>
        public IMvxMainThreadDispatcher MvxDispatcher => Mvx.IoCProvider.TryResolve(out IMvxMainThreadDispatcher result) ? result : null;
        /// <summary>
        /// Looked up on each use inside the dispatched action rather than cached, so the manager
        /// only has to be registered by the time a callback runs.
        /// </summary>
        public ILocationManager LocationManager => Mvx.IoCProvider.GetSingleton<ILocationManager>();

        public void OnMonitoringStarted(string identifier)
        {
            Logger.Trace("Monitoring Region " + identifier);
        }

        public void OnMonitoringStopped()
        {
            Logger.Trace("OnMonitoringStopped");
        }

        public void OnMonitoringStopped(string identifier)
        {
            Logger.Trace("OnMonitoringStopped : {0}", identifier);
        }
        
        public void OnRegionStateChanged(GeofenceResult result)
        {
            MvxDispatcher?.RequestMainThreadAction(() =>
            {
                Logger.Trace("Listener OnRegionStateChanged ID: {0} - transition {1}", result.RegionId, result.Transition);
                LocationManager.GeoRegionStateChanged(result);
            });
        }

        public void OnError(string error)
        {
            MvxDispatcher?.RequestMainThreadAction(() =>
            {
                Logger.Trace("OnError : {0}", error);
                LocationManager.GeoErrorChanged(error);
            });
        }

        public void OnLocationChanged(GeofenceLocation location)
        {
            MvxDispatcher?.RequestMainThreadAction(() =>
            {
                // A null location is logged but not forwarded, so this listener never calls
                // GeoLocationChanged with null.
                if (location == null)
                {
                    Logger.Trace("Listener OnLocationChanged : Location == null");
                }
                else
                {
                    Logger.Trace("Listener OnLocationChanged : {0} - {1}", location.Latitude, location.Longitude);
                    LocationManager.GeoLocationChanged(location);
                }
            });
        }

        public void OnAppStarted()
        {
        }

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<CrossGeofenceListener>();
    }
}
