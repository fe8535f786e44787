using System;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Where the phone was when it last heard from a hearing instrument.
	/// </summary>
	public class HearingInstrumentLocation
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double? Accuracy { get; set; }
		public DateTimeOffset Timestamp { get; set; }

		/// <summary>False until a location has been recorded.</summary>
		public bool IsSet => Timestamp != default;
	}
}
