using Gandalf.Favorites;
using Gandalf.Location.Legacy;

namespace Gandalf.Extensions
{
    static class PositionExtensions
    {
        /// <summary>
        /// Converts a MAUI location to the internal Position, measures distances in meters and
        /// builds a Position from a favorite's coordinates.
        /// </summary>
        public static Position ToPosition(this Microsoft.Maui.Devices.Sensors.Location location)
        {
            // A null location maps to null instead of throwing.
            if (location is null)
                return null;

            return new Position
            {
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                Timestamp = location.Timestamp,
                Accuracy = location.Accuracy ?? 0,
                Altitude = location.Altitude ?? 0,
                Speed = location.Speed ?? 0,
                Heading = location.Course ?? 0,
            };
        }

        public static float DistanceTo(this Position locationA, Position locationB)
            => (float)(GeolocatorUtils.CalculateDistance(locationA, locationB, GeolocatorUtils.DistanceUnits.Kilometers) * 1000);

        public static Position Position(this Favorite favorite)
            => new Position(favorite.Latitude, favorite.Longitude);
    }
}
