using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Auracast.DataModels;
using CyveZo.App.Model.Auracast.Enums;
using CyveZo.App.Model.Auracast.EventArgs;

namespace CyveZo.App.Model.Auracast.Manager
{
	/// <summary>
	/// Scans for Auracast broadcasts (devices announcing the broadcast audio service) and joins
	/// the hearing instruments of the current hearing system to one, in the Auracast slot.
	/// </summary>
	public class AuracastManager : IAuracastManager
	{
		public const int AuracastSlotIndex = 6;

		/// <summary>The Bluetooth broadcast audio announcement service.</summary>
		public static readonly Guid BroadcastAudioAnnouncementService = new Guid("00001852-0000-1000-8000-00805f9b34fb");

		/// <summary>The public broadcast announcement service: its data starts with the features (bit 0: encrypted).</summary>
		public static readonly Guid PublicBroadcastAnnouncementService = new Guid("00001856-0000-1000-8000-00805f9b34fb");

		/// <summary>How long the instruments take to join a broadcast after the command.</summary>
		private static readonly TimeSpan JoinDelay = TimeSpan.FromMilliseconds(300);

		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AuracastManager>();

		private readonly IHearingModel _hearingModel;
		private readonly IBLEManager _bleManager;
		private readonly Dictionary<Guid, AuracastStream> _found = new Dictionary<Guid, AuracastStream>();
		private readonly Dictionary<AuracastStream, byte[]> _bigInfos = new Dictionary<AuracastStream, byte[]>();
		private AuracastManagerConfiguration _configuration = new AuracastManagerConfiguration();
		private CancellationTokenSource _scanTimeout;
		private bool _scanning;

		public AuracastManager(IHearingModel hearingModel, IBLEManager bleManager)
		{
			_hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
			_bleManager = bleManager;
		}

		public event EventHandler<AuracastStream> OnAuracastStreamFound;
		public event EventHandler<AuracastScanStatusEventArgs> OnScanStatusChanged;
		public event EventHandler<AuracastStreamStatusEventArgs> OnStreamStatusChanged;

		public AuracastStream ActiveStream { get; private set; }

		public Task<bool> Initialize(AuracastManagerConfiguration configuration)
		{
			_configuration = configuration ?? new AuracastManagerConfiguration();
			return Task.FromResult(_hearingModel.CurrentHearingSystem.IsFeatureSupportedByAnyInstrument(SupportedFeatures.Auracast));
		}

		public Task StartScanning()
		{
			if (_hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments().Any(hi => hi.IsBatteryLevelLow))
			{
				OnScanStatusChanged?.Invoke(this, new AuracastScanStatusEventArgs(ScanningStatusCodes.LowBattery));
				return Task.CompletedTask;
			}

			lock (_found)
			{
				_found.Clear();
			}

			_scanning = true;
			_bleManager?.StartScanning(OnDeviceFound, new List<Guid> { BroadcastAudioAnnouncementService });
			OnScanStatusChanged?.Invoke(this, new AuracastScanStatusEventArgs(ScanningStatusCodes.Started));

			_scanTimeout?.Cancel();
			var timeout = _scanTimeout = new CancellationTokenSource();
			Task.Delay(_configuration.ScanTimeout, timeout.Token).ContinueWith(t =>
			{
				if (!t.IsCanceled && _scanning)
				{
					Stop(ScanningStatusCodes.AppStoppedScanTimers);
				}
			}, TaskScheduler.Default);

			return Task.CompletedTask;
		}

		public Task<bool> StopScanning()
		{
			_scanTimeout?.Cancel();
			return Task.FromResult(Stop(ScanningStatusCodes.AppStoppedScan));
		}

		public Task StartStreaming(AuracastStream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException(nameof(stream));
			}

			var instruments = _hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments().OfType<HearingInstrument>().ToList();
			if (!instruments.Any() || !stream.IsSupported)
			{
				OnStreamStatusChanged?.Invoke(this, new AuracastStreamStatusEventArgs(instruments.Any() ? StreamStatusCodes.CommandFailed : StreamStatusCodes.StreamingSourceNotFound, stream));
				return Task.CompletedTask;
			}

			// The command is sent; the instruments join the broadcast and report it a moment later.
			ActiveStream = stream;
			Task.Delay(JoinDelay).ContinueWith(_ =>
			{
				// A code that does not open the encrypted group: the instruments leave the broadcast and report the bad code.
				if (stream.IsEncrypted && (stream.BroadcastCode == null || stream.BroadcastCode.Length == 0 || !Opens(stream)))
				{
					ActiveStream = null;
					OnStreamStatusChanged?.Invoke(this, new AuracastStreamStatusEventArgs(StreamStatusCodes.Stopped, stream));
					OnStreamStatusChanged?.Invoke(this, new AuracastStreamStatusEventArgs(StreamStatusCodes.InvalidBroadcastCode, stream));
					return;
				}

				foreach (var instrument in instruments)
				{
					instrument.SetExternalStream(AuracastSlotIndex, HIMixInState.StreamerMixIn);
				}

				Logger.Info("Streaming Auracast broadcast {0}", stream.Name);
				OnStreamStatusChanged?.Invoke(this, new AuracastStreamStatusEventArgs(StreamStatusCodes.Started, stream));
			}, SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default);
			return Task.CompletedTask;
		}

		public Task StopStreaming()
		{
			var stream = ActiveStream;
			ActiveStream = null;
			foreach (var instrument in _hearingModel.CurrentHearingSystem.Instruments.OfType<HearingInstrument>().Where(hi => hi.CurrentStreamSourceSlotIndex == AuracastSlotIndex))
			{
				instrument.SetExternalStream(-1, HIMixInState.None);
			}

			if (stream != null)
			{
				OnStreamStatusChanged?.Invoke(this, new AuracastStreamStatusEventArgs(StreamStatusCodes.Stopped, stream));
			}

			return Task.CompletedTask;
		}

		public Task<AuracastStream> GetActiveStreaming() => Task.FromResult(ActiveStream);

		private bool Stop(ScanningStatusCodes reason)
		{
			if (!_scanning)
			{
				return false;
			}

			_scanning = false;
			_bleManager?.StopScanning();
			OnScanStatusChanged?.Invoke(this, new AuracastScanStatusEventArgs(reason));
			return true;
		}

		private void OnDeviceFound(IBLEDevice device, BLEAdvertisementPackage advertisementPackage, int rssi)
		{
			if (device == null || !_scanning)
			{
				return;
			}

			// A broadcast announces its Broadcast_ID; one that does not is not a broadcast.
			if (advertisementPackage == null || !advertisementPackage.ServiceData.TryGetValue(BroadcastAudioAnnouncementService, out var broadcastId) || broadcastId.Length < 3)
			{
				return;
			}

			AuracastStream stream;
			lock (_found)
			{
				if (_found.ContainsKey(device.UUID))
				{
					return;
				}

				var address = device.UUID.ToByteArray().Take(6).ToArray();
				advertisementPackage.ServiceData.TryGetValue(PublicBroadcastAnnouncementService, out var features);
				stream = new AuracastStream
				{
					Name = device.Name,
					BluetoothAddress = address,
					IsEncrypted = features?.Length > 0 && (features[0] & 0x01) != 0,
					Left = new AuracastStreamSide { BleData = AddSourceRequest(address, broadcastId, 0x01) },
					Right = new AuracastStreamSide { BleData = AddSourceRequest(address, broadcastId, 0x02) },
				};
				_found[device.UUID] = stream;
				_bigInfos[stream] = advertisementPackage.BigInfo;
			}

			OnAuracastStreamFound?.Invoke(this, stream);
		}

		/// <summary>
		/// What one instrument needs to join the broadcast: the broadcast audio scan service's Add Source operation
		/// (opcode, public address type, address least significant byte first, advertising set 0, Broadcast_ID: the
		/// first 12 bytes name the broadcast), then periodic advertising sync, its interval unknown, and one
		/// subgroup whose isochronous stream for the side (bit 0 left, bit 1 right) is synced, without metadata.
		/// </summary>
		private static byte[] AddSourceRequest(byte[] address, byte[] broadcastId, uint sideStream) =>
			new byte[] { 0x02, 0x00 }.Concat(address.Reverse()).Append((byte)0x00).Concat(broadcastId.Take(3))
				.Concat(new byte[] { 0x01, 0xFF, 0xFF, 0x01 }).Concat(BitConverter.GetBytes(sideStream)).Append((byte)0x00).ToArray();

		/// <summary>
		/// Whether the stream's code opens its encrypted group: its BIGInfo ends with the group's session key
		/// diversifier and the first eight bytes of the HMAC-SHA256 of it keyed with the broadcast code.
		/// </summary>
		private bool Opens(AuracastStream stream)
		{
			byte[] bigInfo;
			lock (_found)
			{
				_bigInfos.TryGetValue(stream, out bigInfo);
			}

			if (bigInfo == null || bigInfo.Length < 24)
			{
				return false;
			}

			var diversifier = bigInfo.AsSpan(bigInfo.Length - 24, 16);
			return System.Security.Cryptography.HMACSHA256.HashData(stream.BroadcastCode, diversifier).AsSpan(0, 8).SequenceEqual(bigInfo.AsSpan(bigInfo.Length - 8));
		}
	}
}
