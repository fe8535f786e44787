/*
 * Finds the user's hearing instruments. TriggerDiscoveryAttempt takes the wanted left and right
 * UUIDs, either given or read from user settings, and starts DiscoverAsync with a time-limited
 * token source. DiscoverAsync waits until every wanted side is heard or time runs out, then has
 * Remember store the found UUIDs and update the descriptor and the live system. _discovery,
 * guarded by _lock, holds the token source of the one current attempt. A newer attempt or
 * StopDiscovery replaces it, and an attempt that finds itself replaced ends quietly. Every state
 * change goes through SetDiscoverState, which raises DiscoverStateChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using CyveZo.App.HI;
using CyveZo.App.Model.PairingProvider;
using Persistence;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Finds the user's hearing instruments for the live hearing system. It remembers which
	/// instruments belong to the user, looks for them with a BLE scan, and reports its progress
	/// through the discover state.
	/// </summary>
	public class ConnectionManager : IConnectionManager
	{
		/// <summary>
		/// Setting keys for the remembered instruments' UUID strings; Remember rewrites both, and
		/// ForgetSystem deletes both.
		/// </summary>
		public const string LeftUuidKey = "connectionmanager.left.uuid";
		public const string RightUuidKey = "connectionmanager.right.uuid";

		/// <summary>
		/// Passed to the CancellationTokenSource, whose token then cancels by itself after this
		/// time and ends the wait.
		/// </summary>
		private static readonly TimeSpan DiscoveryTimeout = TimeSpan.FromSeconds(20);
		/// <summary>
		/// DownloadAsync waits this long per step: two instruments with three programs each make 8
		/// steps, about 1.2 seconds.
		/// </summary>
		private static readonly TimeSpan ReadTime = TimeSpan.FromMilliseconds(150);
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<ConnectionManager>();

		private readonly IHearingModel _hearingModel;
		private readonly IConnectionManagerConfiguration _configuration;
		private readonly IBLEManager _bleManager;
		private readonly IPersistenceManager _persistenceManager;
		private readonly object _lock = new object();
		/// <summary>
		/// Token source of the running attempt, or null when none runs; read and swapped only under
		/// _lock.
		/// </summary>
		private CancellationTokenSource _discovery;
		private bool _discoverySuspended;
		private bool _suspended;

		public ConnectionManager(IHearingModel hearingModel, IConnectionManagerConfiguration configuration, IBLEManager bleManager, IPersistenceManager persistenceManager)
		{
			_hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
			// Configuration may be null; the BLE check in TriggerDiscoveryAttempt then lets
			// discovery go ahead.
			_configuration = configuration;
			_bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
			_persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));

			HearingSystemDescriptor = new HearingSystemDescriptor { HearingSystemConfiguration = StoredConfiguration() };
			// Starts idle, with NoPairedHIs when neither UUID is stored, so DiscoverState never
			// stays at Initializing after construction.
			SetDiscoverState(ConnectionManagerDiscoverState.IdleState, HasStoredInstruments() ? ConnectionManagerDiscoverIdleStatus.None : ConnectionManagerDiscoverIdleStatus.NoPairedHIs);
		}

		public event Action<ConnectionManagerDiscoverState, ConnectionManagerDiscoverIdleStatus> DiscoverStateChanged;
		public event Action<double> DiscoverProgressChanged;
		public event Action<ConnectionManagerTrustedBondPhase> TrustedBondPhaseChanged;
		public event Action TrustedBondRequired;

		public ConnectionManagerDiscoverState DiscoverState { get; private set; } = ConnectionManagerDiscoverState.Initializing;

		public ConnectionManagerDiscoverIdleStatus DiscoverIdleStatus { get; private set; }

		public ConnectionManagerTrustedBondPhase TrustedBondPhase { get; private set; }

		public HearingSystemDescriptor HearingSystemDescriptor { get; private set; }

		/// <summary>
		/// Looks for the given instruments (or the remembered ones when none are given). Found
		/// instruments are remembered as the user's; when the time runs out the attempt fails.
		/// </summary>
		public void TriggerDiscoveryAttempt(bool automatic, string leftUuid, string rightUuid)
		{
			// Returning here changes no state and raises no event.
			if (_suspended || _discoverySuspended || _configuration?.BLEConnectionEnabled == false)
			{
				Logger.Debug("Discovery not started: suspended or BLE connections disabled");
				return;
			}

			// Explicit UUIDs always win; stored ones fill in only for automatic attempts, so a
			// manual attempt without UUIDs finds nothing to look for.
			leftUuid ??= automatic ? _persistenceManager.GetUserSettingAsString(LeftUuidKey) : null;
			rightUuid ??= automatic ? _persistenceManager.GetUserSettingAsString(RightUuidKey) : null;
			var wanted = new Dictionary<Guid, HearingInstrumentSide>();
			// Text that is not a GUID is dropped silently. If both sides name the same GUID, the
			// right side overwrites the left and only one instrument is wanted.
			if (Guid.TryParse(leftUuid, out var left))
			{
				wanted[left] = HearingInstrumentSide.Left;
			}

			if (Guid.TryParse(rightUuid, out var right))
			{
				wanted[right] = HearingInstrumentSide.Right;
			}

			if (wanted.Count == 0)
			{
				SetDiscoverState(ConnectionManagerDiscoverState.IdleState, ConnectionManagerDiscoverIdleStatus.NoPairedHIs);
				return;
			}

			// Only Off stops the attempt here; any other BLE state goes ahead.
			if (_bleManager.State == BLEState.Off)
			{
				SetDiscoverState(ConnectionManagerDiscoverState.IdleState, ConnectionManagerDiscoverIdleStatus.BLEStateOff);
				return;
			}

			CancellationTokenSource discovery;
			lock (_lock)
			{
				// The replaced attempt wakes from its wait, sees it is no longer current and
				// returns without touching state or the scan.
				_discovery?.Cancel();
				discovery = _discovery = new CancellationTokenSource(DiscoveryTimeout);
			}

			// Started without awaiting, so any exception inside DiscoverAsync never reaches the
			// caller.
			_ = DiscoverAsync(automatic, wanted, discovery);
		}

		public void CancelDiscoveryAttempt()
		{
			// StopDiscovery is true only when an attempt was running, so the idle event is raised
			// only then.
			if (StopDiscovery())
			{
				SetDiscoverState(ConnectionManagerDiscoverState.IdleState, ConnectionManagerDiscoverIdleStatus.None);
			}
		}

		public void SuspendDiscovery()
		{
			// The flag is set before cancelling, so no later trigger can start until it is
			// cleared.
			_discoverySuspended = true;
			CancelDiscoveryAttempt();
		}

		public void ResumeDiscovery()
		{
			_discoverySuspended = false;
		}

		public void SuspendConnectionManager()
		{
			_suspended = true;
			CancelDiscoveryAttempt();
		}

		public void ResumeConnectionManager(bool triggerDiscovery)
		{
			_suspended = false;
			_discoverySuspended = false;
			if (triggerDiscovery && HasStoredInstruments())
			{
				TriggerDiscoveryAttempt(true, null, null);
			}
		}

		public Task DisableConnections()
		{
			CancelDiscoveryAttempt();
			// Unlike DisconnectAsync, this raises the idle state when an attempt was running.
			SetLiveStates(HearingInstrumentState.Disconnected);
			return Task.CompletedTask;
		}

		public Task ResumeConnections()
		{
			if (HasStoredInstruments())
			{
				TriggerDiscoveryAttempt(true, null, null);
			}
			return Task.CompletedTask;
		}

		public Task DisconnectAsync()
		{
			// Stops silently: no discover state event is raised.
			StopDiscovery();
			SetLiveStates(HearingInstrumentState.Disconnected);
			return Task.CompletedTask;
		}

		/// <summary>Forgets the user's instruments; they must be paired again.</summary>
		public void ForgetSystem(bool removeBonds)
		{
			StopDiscovery();
			_persistenceManager.DeleteUserSetting(LeftUuidKey);
			_persistenceManager.DeleteUserSetting(RightUuidKey);
			if (removeBonds)
			{
				// Deleting this key also makes AnyHearingInstrumentsPairedAtOSLevel false.
				_persistenceManager.DeleteUserSetting(BasePairingProvider.PairingConfigurationKey);
			}

			_persistenceManager.FlushUserSettings();
			HearingSystemDescriptor = new HearingSystemDescriptor();
			if (_hearingModel.LiveHearingSystem is HearingSystem live)
			{
				live.SetConfiguration(HearingSystemConfiguration.None);
			}

			SetLiveStates(HearingInstrumentState.NotPaired);
			SetDiscoverState(ConnectionManagerDiscoverState.IdleState, ConnectionManagerDiscoverIdleStatus.None);
		}

		public Task Reset()
		{
			StopDiscovery();
			_suspended = false;
			_discoverySuspended = false;
			SetDiscoverState(ConnectionManagerDiscoverState.IdleState, HasStoredInstruments() ? ConnectionManagerDiscoverIdleStatus.None : ConnectionManagerDiscoverIdleStatus.NoPairedHIs);
			return Task.CompletedTask;
		}

		/// <summary>True when the phone holds a bond with one of the user's instruments.</summary>
		public bool AnyHearingInstrumentsPairedAtOSLevel() =>
			Enum.TryParse(_persistenceManager.GetUserSettingAsString(BasePairingProvider.PairingConfigurationKey), out PairingConfiguration configuration)
			&& configuration != PairingConfiguration.None;

		/// <summary>
		/// The platform binding of a paired instrument of the live hearing system, with the
		/// advertisement it is known by; null for other instruments (demo mode's and instruments
		/// not paired).
		/// </summary>
		public HIPlatformBinding GetHIPlatformBindingForHI(IHearingInstrument hearingInstrument)
		{
			// Returns null unless the argument is a HearingInstrument that is among the live
			// system's paired instruments.
			if (hearingInstrument is not HearingInstrument instrument || !_hearingModel.LiveHearingSystem.GetPairedHearingInstruments().Contains(instrument))
			{
				return null;
			}

			// Serial number and last fitted id are parsed as unsigned integers; empty, non-numeric
			// or out-of-range text becomes 0.
			var info = instrument.Info;
			return new HIPlatformBinding(new HearingInstrumentPlatform(instrument), new HIAdvertisementPackage
			{
				IsLeftSide = instrument.Side == HearingInstrumentSide.Left,
				ProductId = info.ProductId,
				Serialnumber = uint.TryParse(info.SerialNumber, out var serialNumber) ? serialNumber : 0,
				LastFittedId = uint.TryParse(instrument.LastFittedId, out var lastFittedId) ? lastFittedId : 0,
				FirmwareVersion = info.FirmwareRevision,
			});
		}

		private async Task DiscoverAsync(bool automatic, Dictionary<Guid, HearingInstrumentSide> wanted, CancellationTokenSource discovery)
		{
			var found = new Dictionary<HearingInstrumentSide, Guid>();
			// Continuations run asynchronously, so TrySetResult, called inside Heard under the
			// lock on found, never runs the rest of this method inline while that lock is held.
			var allFound = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

			SetDiscoverState(ConnectionManagerDiscoverState.Discovering, ConnectionManagerDiscoverIdleStatus.None);
			DiscoverProgressChanged?.Invoke(0.0);
			SetLiveStates(HearingInstrumentState.Connecting);

			void Heard(Guid uuid)
			{
				// Unwanted UUIDs are ignored, and a repeated sighting overwrites the same side.
				// With two sides wanted, hearing left reports 0.5 and hearing right reports 1.0
				// and ends the wait.
				if (wanted.TryGetValue(uuid, out var side))
				{
					lock (found)
					{
						found[side] = uuid;
						DiscoverProgressChanged?.Invoke((double)found.Count / wanted.Count);
						if (found.Count == wanted.Count)
						{
							allFound.TrySetResult(true);
						}
					}
				}
			}

			if (_hearingModel.RunningInDevice)
			{
				_bleManager.StartScanning((device, package, rssi) =>
				{
					if (device != null)
					{
						Heard(device.UUID);
					}
				}, new List<Guid>());
			}
			else
			{
				// Without a device the live system's instruments are the demo instruments, always
				// within reach.
				foreach (var instrument in _hearingModel.LiveHearingSystem.Instruments)
				{
					// These calls run before the wait, so the task may already be complete when it
					// is awaited; Guid.Parse throws for a UUID that is not a GUID.
					Heard(Guid.Parse(instrument.UUID));
				}
			}

			// The registration ends the wait on timeout or cancellation; TrySetCanceled does
			// nothing if every side was already found.
			using (discovery.Token.Register(() => allFound.TrySetCanceled()))
			{
				try
				{
					// Cancellation is swallowed; the outcome is judged by what was found.
					await allFound.Task.ConfigureAwait(false);
				}
				catch (OperationCanceledException)
				{
				}
			}

			lock (_lock)
			{
				// Another attempt or StopDiscovery now owns the scan and the state.
				if (!ReferenceEquals(_discovery, discovery))
				{
					return;
				}

				_discovery = null;
				_bleManager.StopScanning();
			}

			// A cancelled token here can only be the timeout, because cancelling through
			// StopDiscovery or a new trigger also replaces _discovery. A timeout with at least one
			// side heard still counts as found.
			if (found.Count == 0)
			{
				SetLiveStates(HearingInstrumentState.Disconnected);
				SetDiscoverState(ConnectionManagerDiscoverState.IdleState, discovery.IsCancellationRequested
					? automatic ? ConnectionManagerDiscoverIdleStatus.AutomaticallyReconnectPairingFailure : ConnectionManagerDiscoverIdleStatus.Timeout
					: ConnectionManagerDiscoverIdleStatus.ManuallyInitiatedPairingFailure);
				return;
			}

			SetDiscoverState(ConnectionManagerDiscoverState.DevicesFound, ConnectionManagerDiscoverIdleStatus.None);
			// For example, with both sides wanted but only left heard, Remember stores only left,
			// giving configuration Left and LeftDeviceFound.
			Remember(found);
			SetDiscoverState(ConnectionManagerDiscoverState.Paired, ConnectionManagerDiscoverIdleStatus.None);
			if (!_hearingModel.RunningInDevice)
			{
				SetLiveStates(HearingInstrumentState.Connected);
			}

			// Automatic reconnects end here, without the download step.
			if (automatic)
			{
				SetDiscoverState(ConnectionManagerDiscoverState.IdleState, ConnectionManagerDiscoverIdleStatus.AppPairingSuccess);
				return;
			}

			// Instruments paired by the user make no trusted bond here: their data is downloaded
			// over the new connection, which the pairing flow shows, and then the system is ready.
			SetTrustedBondPhase(ConnectionManagerTrustedBondPhase.TrustedBondingFailed);
			// Progress restarts from 0 for the download.
			await DownloadAsync().ConfigureAwait(false);
			SetDiscoverState(ConnectionManagerDiscoverState.IdleState, ConnectionManagerDiscoverIdleStatus.Success);
			SetTrustedBondPhase(ConnectionManagerTrustedBondPhase.None);
		}

		/// <summary>Reads each paired instrument and its programs, reporting the progress.</summary>
		private async Task DownloadAsync()
		{
			var instruments = _hearingModel.LiveHearingSystem.GetPairedHearingInstruments();
			// One step per paired instrument plus one per fitted program; with no steps, only 0.0
			// is reported.
			var steps = instruments.Count + instruments.Sum(hi => hi.FittedPrograms.Count());
			DiscoverProgressChanged?.Invoke(0.0);
			for (var step = 1; step <= steps; step++)
			{
				await Task.Delay(ReadTime).ConfigureAwait(false);
				DiscoverProgressChanged?.Invoke((double)step / steps);
			}
		}

		private void Remember(Dictionary<HearingInstrumentSide, Guid> found)
		{
			// Both keys are deleted first, so a side not found this time is forgotten.
			_persistenceManager.DeleteUserSetting(LeftUuidKey);
			_persistenceManager.DeleteUserSetting(RightUuidKey);
			foreach (var entry in found)
			{
				_persistenceManager.SetUserSetting(entry.Key == HearingInstrumentSide.Left ? LeftUuidKey : RightUuidKey, entry.Value.ToString());
			}

			_persistenceManager.FlushUserSettings();

			var configuration = StoredConfiguration();
			HearingSystemDescriptor = new HearingSystemDescriptor
			{
				HearingSystemConfiguration = configuration,
				DiscoveredHearingSystemStatus = found.Count == 2 ? DiscoveredHearingSystemStatus.BothDevicesFound
					: found.ContainsKey(HearingInstrumentSide.Left) ? DiscoveredHearingSystemStatus.LeftDeviceFound
					: DiscoveredHearingSystemStatus.RightDeviceFound,
			};

			if (_hearingModel.LiveHearingSystem is HearingSystem live)
			{
				live.SetConfiguration(configuration);
				// The explicit cast in foreach throws if an element is not a HearingInstrument.
				// Found sides become Paired and the others NotUsed.
				foreach (HearingInstrument instrument in live.Instruments)
				{
					instrument.SetState(found.ContainsKey(instrument.Side) ? HearingInstrumentState.Paired : HearingInstrumentState.NotUsed);
				}
			}
		}

		private bool StopDiscovery()
		{
			CancellationTokenSource discovery;
			// The swap happens under the lock and the cancel outside it; the cleared field is what
			// makes the running DiscoverAsync return quietly.
			lock (_lock)
			{
				discovery = _discovery;
				_discovery = null;
			}

			if (discovery == null)
			{
				return false;
			}

			discovery.Cancel();
			_bleManager.StopScanning();
			return true;
		}

		private bool HasStoredInstruments() =>
			!string.IsNullOrEmpty(_persistenceManager.GetUserSettingAsString(LeftUuidKey))
			|| !string.IsNullOrEmpty(_persistenceManager.GetUserSettingAsString(RightUuidKey));

		/// <summary>
		/// Only right stored gives Right; neither stored gives None.
		/// </summary>
		private HearingSystemConfiguration StoredConfiguration()
		{
			var left = !string.IsNullOrEmpty(_persistenceManager.GetUserSettingAsString(LeftUuidKey));
			var right = !string.IsNullOrEmpty(_persistenceManager.GetUserSettingAsString(RightUuidKey));
			return left && right ? HearingSystemConfiguration.Binaural
				: left ? HearingSystemConfiguration.Left
				: right ? HearingSystemConfiguration.Right
				: HearingSystemConfiguration.None;
		}

		private void SetLiveStates(HearingInstrumentState state)
		{
			var live = _hearingModel.LiveHearingSystem;
			// Only paired instruments that are HearingInstrument change; the others keep their
			// state.
			foreach (var instrument in live.GetPairedHearingInstruments().OfType<HearingInstrument>())
			{
				instrument.SetState(state);
			}
		}

		private void SetTrustedBondPhase(ConnectionManagerTrustedBondPhase phase)
		{
			TrustedBondPhase = phase;
			TrustedBondPhaseChanged?.Invoke(phase);
		}

		/// <summary>
		/// Raises the event even when nothing changed, on whatever thread called, including
		/// thread-pool threads after an await.
		/// </summary>
		private void SetDiscoverState(ConnectionManagerDiscoverState state, ConnectionManagerDiscoverIdleStatus idleStatus)
		{
			DiscoverState = state;
			DiscoverIdleStatus = idleStatus;
			DiscoverStateChanged?.Invoke(state, idleStatus);
		}
	}
}
