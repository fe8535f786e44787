namespace Gandalf.Location
{
    // Mimicking the class Region from MapKit framework.
    public class Region
    {
        public string ID { get; set; }
        /// <summary>
        /// Whole meters are implied; compare Distance.RegionRadius.
        /// </summary>
        public int Radius { get; set; }
        public LocationCoordinate Center { get; set; }
    }
}
