/*
 * Longitude and latitude pair in degrees, which Distance converts to radians.
 */
namespace Gandalf.Location
{
    public class LocationCoordinate
    {
        public double Longitude { get; set; }
        public double Latitude { get; set; }
    }
}
