using System.Globalization;

namespace CyveZo.App.HI
{
	/// <summary>
	/// The last fitted id of an instrument is the time of its last fitting, written as a number
	/// (decimal, or hexadecimal with a "0x" prefix).
	/// </summary>
	public static class LastFittedIDUtility
	{
		/// <summary>The fitting time held in the id; 0 when the id holds none.</summary>
		public static ulong ExtractTimestampFromLastFittedID(string lastFittedId)
		{
			if (string.IsNullOrWhiteSpace(lastFittedId))
			{
				return 0;
			}

			var text = lastFittedId.Trim();
			if (text.StartsWith("0x", System.StringComparison.OrdinalIgnoreCase))
			{
				return ulong.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var hex) ? hex : 0;
			}

			return ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
		}
	}
}
