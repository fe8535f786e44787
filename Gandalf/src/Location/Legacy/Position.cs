/*
 * Position carries one location fix as plain settable values. Its constructors build it empty,
 * from latitude and longitude alone, as a copy of another Position, or from an MvvmCross
 * MvxGeoLocation. None of them checks the ranges of the numbers.
 */
using System;
using MvvmCross.Plugin.Location;

namespace Gandalf.Location.Legacy
{
    /// <summary>
    /// A geographic position: coordinates in degrees, accuracy and altitude in metres, speed in
    /// metres per second, heading in degrees, and when it was taken.
    /// </summary>
    public class Position
    {
        /// <summary>
        /// Leaves every number at 0 and Timestamp at its default value, not the current time.
        /// </summary>
        public Position()
        {
        }

        /// <summary>
        /// Stamps the fix with the current UTC time; altitude, both accuracies, heading and speed
        /// stay 0.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Timestamp = DateTimeOffset.UtcNow;
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// All fields are value types, so the copy shares nothing with the source, and later
        /// changes to either do not reach the other.
        /// </summary>
        public Position(Position position)
        {
            if (position == null)
                throw new ArgumentNullException(nameof(position));

            Timestamp = position.Timestamp;
            Latitude = position.Latitude;
            Longitude = position.Longitude;
            Altitude = position.Altitude;
            AltitudeAccuracy = position.AltitudeAccuracy;
            Accuracy = position.Accuracy;
            Heading = position.Heading;
            Speed = position.Speed;
        }

        /// <summary>
        /// Missing accuracy, altitude, heading or speed become 0.
        /// </summary>
        public Position(MvxGeoLocation location)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));

            // Timestamp comes from the fix itself, unlike the latitude and longitude constructor,
            // which uses the current time.
            Timestamp = location.Timestamp;
            Latitude = location.Coordinates.Latitude;
            Longitude = location.Coordinates.Longitude;
            Altitude = location.Coordinates.Altitude ?? 0;
            AltitudeAccuracy = location.Coordinates.AltitudeAccuracy ?? 0;
            Accuracy = location.Coordinates.Accuracy ?? 0;
            Heading = location.Coordinates.Heading ?? 0;
            Speed = location.Coordinates.Speed ?? 0;
        }

        public DateTimeOffset Timestamp { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude { get; set; }

        public double Accuracy { get; set; }

        public double AltitudeAccuracy { get; set; }

        public double Heading { get; set; }

        public double Speed { get; set; }
    }
}
