/*
 * Pairs coordinates, created empty in the constructor so never initially null, with a timestamp.
 */
using System;

namespace MvvmCross.Plugin.Location
{
    [Preserve(AllMembers=true)]
    public class MvxGeoLocation
    {
        public MvxGeoLocation()
        {
            Coordinates = new MvxCoordinates();
        }

        public MvxCoordinates Coordinates { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }
}
