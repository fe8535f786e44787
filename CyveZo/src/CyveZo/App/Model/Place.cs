using System;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Where the phone was when it last heard from a hearing instrument.
	/// </summary>
	public class Place
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double? Accuracy { get; set; }
		public DateTimeOffset Timestamp { get; set; }

		/// <summary>A place not yet recorded.</summary>
		public static Place Default() => new Place();

		public override string ToString() => IsSet ? $"{Latitude:F5},{Longitude:F5} at {Timestamp:u}" : "not set";

		/// <summary>False until a location has been recorded.</summary>
		public bool IsSet => Timestamp != default;
	}
}
