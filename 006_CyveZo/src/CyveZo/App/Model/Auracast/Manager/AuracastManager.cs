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

		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AuracastManager>();

		private readonly IHearingModel _hearingModel;
		private readonly IBLEManager _bleManager;
		private readonly Dictionary<Guid, AuracastStream> _found = new Dictionary<Guid, AuracastStream>();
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

			if (stream.IsEncrypted && (stream.BroadcastCode == null || stream.BroadcastCode.Length == 0))
			{
				OnStreamStatusChanged?.Invoke(this, new AuracastStreamStatusEventArgs(StreamStatusCodes.InvalidBroadcastCode, stream));
				return Task.CompletedTask;
			}

			ActiveStream = stream;
			foreach (var instrument in instruments)
			{
				instrument.SetExternalStream(AuracastSlotIndex, HIMixInState.StreamMixIn);
			}

			Logger.Info("Streaming Auracast broadcast {0}", stream.Name);
			OnStreamStatusChanged?.Invoke(this, new AuracastStreamStatusEventArgs(StreamStatusCodes.Started, stream));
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

			AuracastStream stream;
			lock (_found)
			{
				if (_found.ContainsKey(device.UUID))
				{
					return;
				}

				stream = new AuracastStream
				{
					Name = device.Name,
					BluetoothAddress = device.UUID.ToByteArray().Take(6).ToArray(),
				};
				_found[device.UUID] = stream;
			}

			OnAuracastStreamFound?.Invoke(this, stream);
		}
	}
}
