/*
 * Location fix made of a coordinate, a time stamp and an accuracy.
 */
using System;

namespace Gandalf.Location
{
    public class Location
    {
        /// <summary>
        /// One shared instance with zero accuracy, coordinate (0, 0) and time stamp
        /// DateTime.MinValue.
        /// </summary>
        public static readonly Location Empty = new Location { Accuracy = 0, Coordinate = new LocationCoordinate { Latitude = 0, Longitude = 0 }, TimeStamp = DateTime.MinValue };
        
        public LocationCoordinate Coordinate { get; set; }
        public DateTime TimeStamp { get; set; }
        public double Accuracy { get; set; }
    }
}
