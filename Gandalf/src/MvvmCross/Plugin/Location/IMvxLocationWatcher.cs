// Stand-in for MvvmCross: the Location plugin's watcher, which reports positions to the callbacks given to Start.
using System;

namespace MvvmCross.Plugin.Location
{
    public interface IMvxLocationWatcher
    {
        void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error);
        void Stop();
        bool Started { get; }
        bool IsGeolocationEnabled { get; }
    }
}
