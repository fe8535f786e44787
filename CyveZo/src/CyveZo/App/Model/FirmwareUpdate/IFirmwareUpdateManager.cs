using System;
using System.Threading.Tasks;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;

namespace CyveZo.App.Model.FirmwareUpdate
{
	/// <summary>
	/// Writes new firmware into the hearing instruments.
	/// </summary>
	public interface IFirmwareUpdateManager
	{
		event Action<FirmwareUpdateManagerState> FirmwareUpdateManagerStateChanged;

		event EventHandler FirmwareUpdateCompleted;

		bool OngoingFirmwareUpdate();

		/// <summary>Why the update cannot be applied to the instrument now; null when it can.</summary>
		FirmwareUpdateException CanApplyFirmwareUpdate(IHearingInstrument hearingInstrument, FirmwareUpdateData firmwareUpdateData);

		/// <summary>The firmware mode of the instrument with this HIID.</summary>
		Task<FirmwareUpdateManagerHIMode> GetFirmwareUpdateHIModeAsync(byte[] hiid, bool refresh = false);

		Task<FirmwareUpdateManagerHIMode> GetFirmwareUpdateHIModeAsync(string hiid, bool refresh = false);

		/// <summary>
		/// Transfers and installs the firmware in the instrument with this HIID, reporting the
		/// progress. Throws <see cref="FirmwareUpdateException"/> when it cannot be done.
		/// </summary>
		Task ApplyFirmwareUpdateAsync(byte[] hiid, FirmwareUpdateData firmwareUpdateData, IProgress<FirmwareUpdateProgress> progress);

		Task ApplyFirmwareUpdateAsync(string hiid, FirmwareUpdateData firmwareUpdateData, IProgress<FirmwareUpdateProgress> progress);

		/// <summary>Restarts the instruments in use together, so they start the new firmware at once.</summary>
		Task RebootHearingInstrumentsSimultaneouslyAsync();
	}
}
