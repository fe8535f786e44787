/*
 * Computes the great-circle distance between two coordinates in degrees with the spherical law of
 * cosines, in miles by default or in kilometers, and offers a Position overload and unit
 * conversions.
 */
using System;

namespace Gandalf.Location.Legacy
{
	public static class GeolocatorUtils
	{
		public enum DistanceUnits { Kilometers, Miles }

		public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units = DistanceUnits.Miles)
		{
			// Identical points return 0 at once, before Acos, whose argument can round just above
			// 1 and give NaN.
			if ((latitudeEnd == latitudeStart) && (longitudeEnd == longitudeStart))
			{
				return 0;
			}
			else
			{
				double rlatStart = (Math.PI * latitudeStart / 180);
				double rlatEnd = (Math.PI * latitudeEnd / 180);
				// Only the longitude difference enters, and since Cos is even its sign does not
				// matter.
				double theta = longitudeStart - longitudeEnd;
				double rlongStart = (Math.PI * theta / 180);

				double dist = Math.Acos(Math.Sin(rlatStart) * Math.Sin(rlatEnd) + Math.Cos(rlatStart) * Math.Cos(rlatEnd) * Math.Cos(rlongStart));
				// Degrees of arc × 60 nautical miles × 1.1515 statute miles: one degree gives
				// about 69.09 miles.
				dist = (dist * 180 / Math.PI) * 60 * 1.1515; //miles

				// A NaN from Acos, when rounding pushes its argument outside [-1, 1], is returned
				// as 0.
				if (double.IsNaN(dist) ||
				   double.IsInfinity(dist) ||
				   double.IsNegativeInfinity(dist) ||
				   double.IsPositiveInfinity(dist) ||
					dist < 0)
				{
					return 0;
				}

				if (units == DistanceUnits.Kilometers)
				{
					return MilesToKilometers(dist);
				}
				else
				{
					return dist;
				}
			}
		}

		public static double CalculateDistance(this Position positionStart, Position positionEnd, DistanceUnits units = DistanceUnits.Miles)
		{
			return CalculateDistance(positionStart.Latitude, positionStart.Longitude, positionEnd.Latitude, positionEnd.Longitude, units);
		}

		public static double MilesToKilometers(double miles)
		{
			return (miles * 1.609344);
		}

		public static double KilometersToMiles(double kilometers)
		{
			return (kilometers * 0.62137119);
		}
	}
}
