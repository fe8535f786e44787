// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.Devices.Sensors.Geolocation and Location, answering with the position the host last reported (none until then); a location request is answered a moment later on Android's main loop, as a phone's fix comes.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Maui.Devices.Sensors
{
    public class Location
    {
        public Location() { }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public double? Altitude { get; set; }
        public double? Accuracy { get; set; }
        public double? Speed { get; set; }
        public double? Course { get; set; }

        public override string ToString() => $"Latitude: {Latitude}, Longitude: {Longitude}";
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5,
    }

    public class GeolocationRequest
    {
        public GeolocationRequest() { }

        public GeolocationRequest(GeolocationAccuracy accuracy) => DesiredAccuracy = accuracy;

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; } = GeolocationAccuracy.Default;
        public TimeSpan Timeout { get; set; }
    }

    public interface IGeolocation
    {
        Task<Location> GetLastKnownLocationAsync();
        Task<Location> GetLocationAsync(GeolocationRequest request);
        Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken);
    }

    public static class Geolocation
    {
        static readonly DeviceGeolocation geolocation = new DeviceGeolocation();

        public static IGeolocation Default => geolocation;

        /// <summary>Host/test: the phone is now at <paramref name="location"/> (null: no position can be found).</summary>
        public static void Report(Location location) => geolocation.Current = location;

        sealed class DeviceGeolocation : IGeolocation
        {
            const int FixMillis = 300;
            volatile Location current;

            public Location Current { get => current; set => current = value; }

            /// <summary>
            /// Only returns the last reported position, unlike MAUI, which first checks location
            /// permission.
            /// </summary>
            public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(current);

            public Task<Location> GetLocationAsync(GeolocationRequest request) => GetLocationAsync(request, CancellationToken.None);

            public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
            {
                cancelToken.ThrowIfCancellationRequested();
                var answer = new TaskCompletionSource<Location>();
                // The request's accuracy and timeout are ignored, the token is checked only once
                // before posting, and no location permission is requested, unlike MAUI.
                new Android.OS.Handler(Android.OS.Looper.MainLooper).PostDelayed(() => answer.SetResult(current), FixMillis);
                return answer.Task;
            }
        }
    }
}
