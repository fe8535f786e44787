using System;

namespace CyveZo.App.Model.FirmwareUpdate
{
	/// <summary>
	/// Rules on which remote firmware updates may be installed.
	/// </summary>
	public static class FirmwareUpdateChecker
	{
		/// <summary>
		/// True when the update would only change the minor version within the same major
		/// version but go back from the installed one, which an instrument refuses.
		/// </summary>
		public static bool AnyMinorRFUVersionBlockers(string updateFirmwareVersion, string installedFirmwareVersion)
		{
			if (!TryParse(updateFirmwareVersion, out var update) || !TryParse(installedFirmwareVersion, out var installed))
			{
				return false;
			}

			return update.Major == installed.Major && update < installed;
		}

		/// <summary>
		/// An instrument whose firmware is older than the platform's first remote-update capable
		/// release still takes updates even with its remote update flag off.
		/// </summary>
		public static bool CanApplyRfuRegardlessOfRfuFlag(IHearingInstrument hearingInstrument) =>
			hearingInstrument?.Info != null
			&& hearingInstrument.Info.IsAtLeastDooku
			&& TryParse(hearingInstrument.Info.FirmwareRevision, out var installed)
			&& installed.Major < 1;

		private static bool TryParse(string text, out Version version)
		{
			version = null;
			if (string.IsNullOrWhiteSpace(text))
			{
				return false;
			}

			var trimmed = text.Trim();
			var dash = trimmed.LastIndexOf('-');
			if (dash >= 0)
			{
				trimmed = trimmed.Substring(dash + 1);
			}

			return Version.TryParse(trimmed.Contains('.') ? trimmed : trimmed + ".0", out version);
		}
	}
}
