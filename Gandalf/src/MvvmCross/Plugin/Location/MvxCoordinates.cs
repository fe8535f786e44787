/*
 * Position data holder: latitude and longitude are always present, while accuracy, altitude,
 * heading and speed are nullable for readings that lack them.
 */
namespace MvvmCross.Plugin.Location
{
    [Preserve(AllMembers=true)]
    public class MvxCoordinates
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
        public double? Altitude { get; set; }
        public double? AltitudeAccuracy { get; set; }
        public double? Heading { get; set; }
        public double? HeadingAccuracy { get; set; }
        public double? Speed { get; set; }
    }
}
