/*
 * Classifies a product name against the loaded checker lists. The other-app list takes precedence
 * over the suggested-app list, and any other name is Supported. IsSupported also requires the name
 * to be on SupportedHIs, unless that list is empty.
 */
using System;
using System.Linq;
using static CyveZo.App.Model.HearingInstrumentCheckerJSON;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Decides from the checker settings whether this app supports a found hearing instrument.
	/// </summary>
	public class HearingInstrumentChecker
	{
		public HearingSystemSupportedStatus GetSupportedStatus(string productName)
		{
			// This is a case-insensitive exact match. A null name is on no list, so it yields
			// Supported.
			bool Listed(System.Collections.Generic.List<string> names) =>
				productName != null && names.Any(n => string.Equals(n, productName, StringComparison.OrdinalIgnoreCase));

			if (Listed(HearingInstrumentCheckerData.OtherAppSupportedHIs))
			{
				return HearingSystemSupportedStatus.OnlySupportedByOtherApp;
			}

			if (Listed(HearingInstrumentCheckerData.SuggestedAppSupportedHIs))
			{
				return HearingSystemSupportedStatus.SuggestedApp;
			}

			return HearingSystemSupportedStatus.Supported;
		}

		/// <summary>
		/// An empty SupportedHIs list allows every name not reserved for another app, including
		/// null. A non-empty list rejects null.
		/// </summary>
		public bool IsSupported(string productName) =>
			GetSupportedStatus(productName) != HearingSystemSupportedStatus.OnlySupportedByOtherApp
			&& (!HearingInstrumentCheckerData.SupportedHIs.Any() || HearingInstrumentCheckerData.SupportedHIs.Any(n => string.Equals(n, productName, StringComparison.OrdinalIgnoreCase)));
	}
}
