/*
 * Holds region radius constants and computes the great-circle distance in meters between two
 * coordinates given in degrees.
 */
using System;

namespace Gandalf.Location
{
    public static class Distance
    {
        public const double RegionRadius = 50; // meters
        public const double RegionAvoidConflictingRadius = 150; // meters

        // Uses the "Haversine formula"
        public static double BetweenTwoLocationsInMeters(LocationCoordinate loc1, LocationCoordinate loc2)
        {
            double earthRadiusInKm = 6376.5; // Approximately average Earth readius
            // Degrees to radians; for example, 90 degrees becomes π/2, about 1.5708.
            double lat1 = loc1.Latitude * (Math.PI / 180);
            double lon1 = loc1.Longitude * (Math.PI / 180);
            double lat2 = loc2.Latitude * (Math.PI / 180);
            double lon2Lon1 = loc2.Longitude * (Math.PI / 180) - lon1;

            double a1 = Math.Pow(Math.Sin((lat2 - lat1) / 2), 2);
            double a2 = Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(lon2Lon1 / 2), 2);
            double a = a1 + a2;
            double c = 2 * Math.Asin(Math.Sqrt(a));
            // Arc length from the central angle; for example, points one degree of latitude apart
            // give c ≈ 0.017453 and about 111.29 km.
            double distanceBetweenPointsInKm = earthRadiusInKm * c;

            return distanceBetweenPointsInKm * 1000; // Converted to meters 
        }
    }
}
