// Stand-in for MvvmCross: the Location plugin's watcher and its plugin registration; positions come from the device's geolocation.
using System;
using System.Threading;
using Microsoft.Maui.Devices.Sensors;

namespace MvvmCross.Plugin.Location
{
    /// <summary>
    /// Asks the device for its position every TimeBetweenUpdates and reports a position when it
    /// is the first one or has moved at least MovementThresholdInM; reports an error while no
    /// position can be found or location is off.
    /// </summary>
    public class MvxLocationWatcher : IMvxLocationWatcher
    {
        /// <summary>
        /// Guards Started, the callbacks, and the last position and error. Poll runs on timer
        /// threads, while Start and Stop run on the caller's thread.
        /// </summary>
        private readonly object _lock = new object();
        private Timer _timer;
        private MvxLocationOptions _options;
        private Action<MvxGeoLocation> _success;
        private Action<MvxLocationError> _error;
        /// <summary>
        /// This is the last position passed to the success callback. The movement threshold is
        /// measured from it, not from the latest reading.
        /// </summary>
        private MvxGeoLocation _last;
        /// <summary>
        /// This is the last error code reported. A reported position clears it, so the same error
        /// can be reported again after a good fix.
        /// </summary>
        private MvxLocationErrorCode? _lastError;

        /// <summary>Whether the device's location service is on; the host may switch it.</summary>
        public static bool LocationServiceEnabled { get; set; } = true;

        public bool Started { get; private set; }

        public bool IsGeolocationEnabled => LocationServiceEnabled;

        /// <summary>
        /// Start throws while already started, so Stop must run before a restart. It also clears
        /// the last position and error, so the first fix after a restart is always reported.
        /// </summary>
        public void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error)
        {
            lock (_lock)
            {
                if (Started)
                    throw new InvalidOperationException("The location watcher is already started");
                _options = options ?? new MvxLocationOptions();
                _success = success;
                _error = error;
                _last = null;
                _lastError = null;
                Started = true;
                // A zero or negative TimeBetweenUpdates falls back to one second. For example,
                // TimeSpan.Zero gives a poll every 1 s.
                var period = _options.TimeBetweenUpdates > TimeSpan.Zero ? _options.TimeBetweenUpdates : TimeSpan.FromSeconds(1);
                // A due time of zero makes the first poll run at once instead of after one period.
                _timer = new Timer(_ => Poll(), null, TimeSpan.Zero, period);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                // Started is cleared under the lock, so a poll that is still fetching a position
                // drops its result at the check after its await.
                Started = false;
                _timer?.Dispose();
                _timer = null;
            }
        }

        private async void Poll()
        {
            if (!Started)
                return;

            if (!LocationServiceEnabled)
            {
                ReportError(MvxLocationErrorCode.ServiceUnavailable);
                return;
            }

            // Fine maps to High accuracy; Coarse maps to Low.
            var accuracy = _options.Accuracy == MvxLocationAccuracy.Fine ? GeolocationAccuracy.High : GeolocationAccuracy.Low;
            var location = await Geolocation.Default.GetLocationAsync(new GeolocationRequest(accuracy));
            if (location == null)
            {
                ReportError(MvxLocationErrorCode.PositionUnavailable);
                return;
            }

            var geoLocation = new MvxGeoLocation
            {
                Timestamp = location.Timestamp,
                Coordinates =
                {
                    Latitude = location.Latitude,
                    Longitude = location.Longitude,
                    Altitude = location.Altitude,
                    Accuracy = location.Accuracy,
                    Speed = location.Speed,
                    Heading = location.Course
                }
            };

            Action<MvxGeoLocation> success;
            lock (_lock)
            {
                // Checked again after the await, because Stop may have run while the position was
                // being fetched.
                if (!Started)
                    return;
                // With a threshold of 50 m, a reading 30 m from the last reported one is dropped
                // and _last is kept. Small moves therefore add up until the device is 50 m from
                // that point. With _last null, the first fix is always reported.
                if (_last != null && DistanceInM(_last.Coordinates, geoLocation.Coordinates) < _options.MovementThresholdInM)
                    return;
                _last = geoLocation;
                _lastError = null;
                success = _success;
            }
            // The callback is copied under the lock and invoked outside it, so the lock is not
            // held while user code runs.
            success?.Invoke(geoLocation);
        }

        private void ReportError(MvxLocationErrorCode code)
        {
            Action<MvxLocationError> error;
            lock (_lock)
            {
                // The same error is told once, until a position or another error comes.
                if (!Started || _lastError == code)
                    return;
                _lastError = code;
                error = _error;
            }
            error?.Invoke(new MvxLocationError(code));
        }

        /// <summary>
        /// Haversine great-circle distance on a sphere of radius 6,371 km, ignoring altitude. For
        /// example, points 0.001° of latitude apart give 0.001 × π / 180 × 6371000 ≈ 111 m.
        /// </summary>
        private static double DistanceInM(MvxCoordinates a, MvxCoordinates b)
        {
            const double earthRadiusInM = 6371000d;
            double ToRad(double degrees) => degrees * Math.PI / 180d;
            var dLat = ToRad(b.Latitude - a.Latitude);
            var dLon = ToRad(b.Longitude - a.Longitude);
            var h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(ToRad(a.Latitude)) * Math.Cos(ToRad(b.Latitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // Clamping √h to 1 keeps Asin inside its domain when rounding slightly exceeds 1 for
            // near-antipodal points.
            return 2 * earthRadiusInM * Math.Asin(Math.Min(1d, Math.Sqrt(h)));
        }
    }

    /// <summary>Registers the watcher as IMvxLocationWatcher when the plugin is loaded.</summary>
    [MvxPlugin]
    [Preserve(AllMembers = true)]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            // One watcher is built on first resolve and then shared, so every consumer sees the
            // same Started state and callbacks.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxLocationWatcher, MvxLocationWatcher>();
        }
    }
}
