// Stand-in for Google Play services Location (Android.Gms.Location): the location settings check answers from the device's location setting.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Locations;
using Android.Runtime;

namespace Android.Gms.Location
{
    [Register("com/google/android/gms/location/LocationServices")]
    public sealed class LocationServices : Java.Lang.Object
    {
        public static Api API { get; } = new Api("LocationServices.API");
        public static ISettingsApi SettingsApi { get; } = new SettingsClient();

        sealed class SettingsClient : Java.Lang.Object, ISettingsApi
        {
            public IPendingResult CheckLocationSettings(GoogleApiClient client, LocationSettingsRequest request) =>
                new PendingResult(Check(client));

            public Task<LocationSettingsResult> CheckLocationSettingsAsync(GoogleApiClient client, LocationSettingsRequest request) =>
                Task.FromResult(Check(client));

            /// <summary>
            /// The request is ignored. The result depends only on the device's location switch, and
            /// a missing context or LocationManager counts as enabled, so the status is always
            /// Success or ResolutionRequired, never SettingsChangeUnavailable.
            /// </summary>
            static LocationSettingsResult Check(GoogleApiClient client)
            {
                var manager = client.Context?.GetSystemService(Context.LocationService) as LocationManager;
                var enabled = manager == null || manager.IsLocationEnabled;
                return new LocationSettingsResult(new Statuses(enabled ? LocationSettingsStatusCodes.Success : LocationSettingsStatusCodes.ResolutionRequired));
            }
        }

        sealed class PendingResult : Java.Lang.Object, IPendingResult
        {
            readonly LocationSettingsResult result;
            public PendingResult(LocationSettingsResult result) { this.result = result; }
            /// <summary>
            /// Await returns the result computed at the time of the request, with no blocking or
            /// timeout.
            /// </summary>
            public LocationSettingsResult Await() => result;
        }
    }

    public interface ISettingsApi : IJavaObject
    {
        IPendingResult CheckLocationSettings(GoogleApiClient client, LocationSettingsRequest request);
        Task<LocationSettingsResult> CheckLocationSettingsAsync(GoogleApiClient client, LocationSettingsRequest request);
    }

    public interface IPendingResult : IJavaObject
    {
        LocationSettingsResult Await();
    }

    [Register("com/google/android/gms/location/LocationSettingsResult")]
    public sealed class LocationSettingsResult : Java.Lang.Object
    {
        public LocationSettingsResult(Statuses status) { Status = status; }
        public Statuses Status { get; }
    }

    public static class LocationSettingsStatusCodes
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;
        public const int SettingsChangeUnavailable = 8502;
    }

    [Register("com/google/android/gms/location/LocationRequest")]
    public sealed class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;
        public const int PriorityBalancedPowerAccuracy = 102;
        public const int PriorityLowPower = 104;
        public const int PriorityNoPower = 105;

        public static LocationRequest Create() => new LocationRequest();

        public int Priority { get; private set; } = PriorityBalancedPowerAccuracy;
        public long Interval { get; private set; } = 3600000;
        public long FastestInterval { get; private set; } = 600000;

        public LocationRequest SetPriority(int priority) { Priority = priority; return this; }
        public LocationRequest SetInterval(long millis) { Interval = millis; return this; }
        public LocationRequest SetFastestInterval(long millis) { FastestInterval = millis; return this; }
    }

    [Register("com/google/android/gms/location/LocationSettingsRequest")]
    public sealed class LocationSettingsRequest : Java.Lang.Object
    {
        LocationSettingsRequest(List<LocationRequest> requests, bool alwaysShow)
        {
            Requests = requests;
            AlwaysShow = alwaysShow;
        }

        public IReadOnlyList<LocationRequest> Requests { get; }
        public bool AlwaysShow { get; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly List<LocationRequest> requests = new List<LocationRequest>();
            bool alwaysShow;

            public Builder AddLocationRequest(LocationRequest request) { requests.Add(request); return this; }
            public Builder SetAlwaysShow(bool show) { alwaysShow = show; return this; }
            public LocationSettingsRequest Build() => new LocationSettingsRequest(new List<LocationRequest>(requests), alwaysShow);
        }
    }
}
