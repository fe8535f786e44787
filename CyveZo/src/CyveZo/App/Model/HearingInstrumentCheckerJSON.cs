/*
 * Keeps one static Connectivity object. LoadHearingInstrumentCheckerJson replaces it, and the
 * nested HearingInstrumentCheckerData reads it. Before any load, or after loading null, readers
 * see a default Connectivity.
 */
using System.Collections.Generic;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Holds the hearing instrument checker settings loaded at start-up.
	/// </summary>
	public static class HearingInstrumentCheckerJSON
	{
		private static Connectivity _data = new Connectivity();

		public static void LoadHearingInstrumentCheckerJson(Connectivity json)
		{
			// Null is replaced by a default object, so the readers below never meet a null _data.
			_data = json ?? new Connectivity();
		}

		/// <summary>The loaded settings, read as static members.</summary>
		public static class HearingInstrumentCheckerData
		{
			public static Connectivity Data => _data;

			public static bool CloudDisabled => _data.CloudDisabled;

			public static bool RSRDisabled => _data.RSRDisabled;

			public static bool TSGVolumeDisabled => _data.TSGVolumeDisabled;

			/// <summary>
			/// When the stored list is null, each read returns a new empty list, and anything added
			/// to it is lost. The same applies to the two lists below.
			/// </summary>
			public static List<string> SupportedHIs => _data.SupportedHIs ?? new List<string>();

			public static List<string> SuggestedAppSupportedHIs => _data.SuggestedAppSupportedHIs ?? new List<string>();

			public static List<string> OtherAppSupportedHIs => _data.OtherAppSupportedHIs ?? new List<string>();
		}
	}
}
