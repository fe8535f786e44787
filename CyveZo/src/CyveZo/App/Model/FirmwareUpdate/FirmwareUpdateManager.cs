/*
 * Runs a firmware update for one instrument of the current hearing system as four timed phases
 * that only wait and report progress. It then writes the new version into the instrument info. A
 * single int flag, claimed by compare-exchange, allows one update at a time. While an update runs,
 * _updatingHiid and _phase let GetFirmwareUpdateHIModeAsync report Download or Deploy for that
 * instrument. FirmwareUpdateManagerStateChanged reports the update as ongoing, then completed or
 * failed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;

namespace CyveZo.App.Model.FirmwareUpdate
{
	/// <summary>
	/// Updates the firmware of the instruments of the current hearing system: the data is
	/// transferred in blocks, handed to the other side and written, then the instrument restarts
	/// with the new version.
	/// </summary>
	public class FirmwareUpdateManager : IFirmwareUpdateManager
	{
		/// <summary>
		/// Characters of FirmwareUpdateData.Data per transfer step. The step count is rounded up.
		/// </summary>
		private const int BlockSize = 256;
		/// <summary>
		/// Delay per progress step. For example, 1000 characters give 4 transfer steps of 5 ms
		/// each.
		/// </summary>
		private static readonly TimeSpan BlockTime = TimeSpan.FromMilliseconds(5);
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<FirmwareUpdateManager>();

		private readonly IHearingModel _hearingModel;
		/// <summary>
		/// 0 means idle and 1 means an update is running. The flag is read with Volatile and
		/// claimed with Interlocked, so only one concurrent caller can own it.
		/// </summary>
		private int _ongoing;
		/// <summary>
		/// Null outside an update. It is compared as Base64 text.
		/// </summary>
		private string _updatingHiid;
		/// <summary>
		/// Keeps its last value after an update ends, which is Completed on success.
		/// </summary>
		private FirmwareUpdateManagerFirmwareUpdatePhase _phase;

		public FirmwareUpdateManager(IHearingModel hearingModel)
		{
			_hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
		}

		public event Action<FirmwareUpdateManagerState> FirmwareUpdateManagerStateChanged;

		public event EventHandler FirmwareUpdateCompleted;

		public bool OngoingFirmwareUpdate() => Volatile.Read(ref _ongoing) != 0;

		/// <summary>
		/// Returns the blocking reason instead of throwing, or null when the update may go ahead. A
		/// low battery is accepted while the battery is charging. firmwareUpdateData is not
		/// inspected.
		/// </summary>
		public FirmwareUpdateException CanApplyFirmwareUpdate(IHearingInstrument hearingInstrument, FirmwareUpdateData firmwareUpdateData)
		{
			if (hearingInstrument == null || hearingInstrument.State != HearingInstrumentState.Connected)
			{
				return new FirmwareUpdateException(FirmwareUpdateManagerFirmwareUpdateIdleStatus.SystemNotFullyConnected, "The hearing instrument is not connected.");
			}

			if (hearingInstrument.IsBatteryLevelLow && hearingInstrument.BatteryChargingState != HIBatteryChargingState.Charging)
			{
				return new FirmwareUpdateException(FirmwareUpdateManagerFirmwareUpdateIdleStatus.HearingInstrumentBatteryLow, "The hearing instrument battery is too low for an update.");
			}

			return null;
		}

		public Task<FirmwareUpdateManagerHIMode> GetFirmwareUpdateHIModeAsync(byte[] hiid, bool refresh = false) =>
			GetFirmwareUpdateHIModeAsync(ToText(hiid), refresh);

		/// <summary>
		/// The checks run in order. An unknown HIID gives NotFound. The instrument being updated
		/// gives Download or Deploy. Otherwise a Connected instrument gives Normal and any other
		/// state gives Unknown. refresh is not read.
		/// </summary>
		public Task<FirmwareUpdateManagerHIMode> GetFirmwareUpdateHIModeAsync(string hiid, bool refresh = false)
		{
			var instrument = Find(hiid);
			FirmwareUpdateManagerHIMode mode;
			if (instrument == null)
			{
				mode = FirmwareUpdateManagerHIMode.NotFound;
			}
			else if (OngoingFirmwareUpdate() && _updatingHiid == hiid)
			{
				// This relies on the phase enum order. Unkown and TransferringData give Download,
				// and DistributingData onwards gives Deploy.
				mode = _phase <= FirmwareUpdateManagerFirmwareUpdatePhase.TransferringData ? FirmwareUpdateManagerHIMode.Download : FirmwareUpdateManagerHIMode.Deploy;
			}
			else if (instrument.State == HearingInstrumentState.Connected)
			{
				mode = FirmwareUpdateManagerHIMode.Normal;
			}
			else
			{
				mode = FirmwareUpdateManagerHIMode.Unknown;
			}

			return Task.FromResult(mode);
		}

		public Task ApplyFirmwareUpdateAsync(byte[] hiid, FirmwareUpdateData firmwareUpdateData, IProgress<FirmwareUpdateProgress> progress) =>
			ApplyFirmwareUpdateAsync(ToText(hiid), firmwareUpdateData, progress);

		/// <summary>
		/// The null and readiness checks come before the flag is claimed. A rejected call therefore
		/// never blocks a later update and raises no state event.
		/// </summary>
		public async Task ApplyFirmwareUpdateAsync(string hiid, FirmwareUpdateData firmwareUpdateData, IProgress<FirmwareUpdateProgress> progress)
		{
			if (firmwareUpdateData == null)
			{
				throw new ArgumentNullException(nameof(firmwareUpdateData));
			}

			var instrument = Find(hiid);
			var blocker = CanApplyFirmwareUpdate(instrument, firmwareUpdateData);
			if (blocker != null)
			{
				throw blocker;
			}

			// Atomically moves the flag from 0 to 1. A second caller throws without disturbing the
			// update already running.
			if (Interlocked.CompareExchange(ref _ongoing, 1, 0) != 0)
			{
				throw new InvalidOperationException("A firmware update is already running.");
			}

			_updatingHiid = hiid;
			FirmwareUpdateManagerStateChanged?.Invoke(FirmwareUpdateManagerState.RfuOngoing);
			try
			{
				var data = firmwareUpdateData.Data ?? string.Empty;
				// This is the ceiling of length over 256, with a minimum of 1. Empty data gives 1,
				// 256 characters give 1, and 257 give 2.
				var blocks = Math.Max(1, (data.Length + BlockSize - 1) / BlockSize);

				// The progress bands are: transfer 0–0.7, distribute 0.7–0.75, write 0.75–0.95 and
				// reboot 0.95–1.0. The write phase takes a quarter of the block count, with a
				// minimum of 1.
				await RunPhaseAsync(FirmwareUpdateManagerFirmwareUpdatePhase.TransferringData, blocks, 0.0, 0.7, progress).ConfigureAwait(false);
				await RunPhaseAsync(FirmwareUpdateManagerFirmwareUpdatePhase.DistributingData, 1, 0.7, 0.75, progress).ConfigureAwait(false);
				await RunPhaseAsync(FirmwareUpdateManagerFirmwareUpdatePhase.WritingData, Math.Max(1, blocks / 4), 0.75, 0.95, progress).ConfigureAwait(false);
				await RunPhaseAsync(FirmwareUpdateManagerFirmwareUpdatePhase.RebootingAttached, 1, 0.95, 1.0, progress).ConfigureAwait(false);

				// A null or empty version leaves the stored revision unchanged.
				if (!string.IsNullOrEmpty(firmwareUpdateData.FirmwareVersion))
				{
					instrument.Info.FirmwareRevision = firmwareUpdateData.FirmwareVersion;
				}

				Logger.Info("Firmware {0} installed in the {1} instrument", firmwareUpdateData.FirmwareVersion, instrument.Side);
				_phase = FirmwareUpdateManagerFirmwareUpdatePhase.Completed;
				FirmwareUpdateManagerStateChanged?.Invoke(FirmwareUpdateManagerState.RfuCompleted);
				FirmwareUpdateCompleted?.Invoke(this, EventArgs.Empty);
			}
			catch (Exception)
			{
				// Any exception from the phases or the completion handlers raises RfuFailed and is
				// rethrown unchanged.
				FirmwareUpdateManagerStateChanged?.Invoke(FirmwareUpdateManagerState.RfuFailed);
				throw;
			}
			finally
			{
				// This runs on both success and failure, so another update can start afterwards.
				_updatingHiid = null;
				Volatile.Write(ref _ongoing, 0);
			}
		}

		/// <summary>
		/// Marks every connected instrument of the current system as Connecting, waits one
		/// BlockTime, then marks them Connected. The list is taken first, so the same instruments
		/// are restored even though they leave the connected set in between.
		/// </summary>
		public async Task RebootHearingInstrumentsSimultaneouslyAsync()
		{
			var instruments = _hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments().OfType<HearingInstrument>().ToList();
			foreach (var instrument in instruments)
			{
				instrument.SetState(HearingInstrumentState.Connecting);
			}

			await Task.Delay(BlockTime).ConfigureAwait(false);

			foreach (var instrument in instruments)
			{
				instrument.SetState(HearingInstrumentState.Connected);
			}
		}

		private async Task RunPhaseAsync(FirmwareUpdateManagerFirmwareUpdatePhase phase, int steps, double from, double to, IProgress<FirmwareUpdateProgress> progress)
		{
			_phase = phase;
			for (var step = 1; step <= steps; step++)
			{
				await Task.Delay(BlockTime).ConfigureAwait(false);
				// The fraction rises linearly from `from` to `to`. For example, from 0 to 0.7 over
				// 4 steps gives 0.175, 0.35, 0.525 and 0.7.
				var fraction = from + (to - from) * step / steps;
				// The remaining seconds are rounded up. At fraction 0.35 with 4 steps, 0.65 × 4 ×
				// 0.005 = 0.013, which rounds up to 1. The value reaches 0 only at fraction 1.0.
				var remaining = (int)Math.Ceiling((1.0 - fraction) * steps * BlockTime.TotalSeconds);
				progress?.Report(new FirmwareUpdateProgress(phase, fraction, remaining));
			}
		}

		/// <summary>
		/// A null HIID or no current system gives null. The byte-array overloads convert to Base64
		/// before this lookup.
		/// </summary>
		private IHearingInstrument Find(string hiid) =>
			hiid == null ? null : _hearingModel.CurrentHearingSystem?.Instruments.FirstOrDefault(hi => hi.HIIDAsString == hiid);

		private static string ToText(byte[] hiid) => hiid == null ? null : Convert.ToBase64String(hiid);
	}
}
