/*
 * Replaces BLE scanning during remote fitting: instead of scanning, it reports the instruments
 * passed to its constructor as if they had been discovered, building each advertisement package
 * from the instrument's platform binding. Its identity provider then finds the discovered device
 * again by UUID in the current hearing system. It fills in the charging state, private label and
 * flex flag from that instrument before the base class builds the identity.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.BLE;
using CyveZo.App.BLE.XPlatform.RemoteCommunication;
using CyveZo.XPlatform.Ble.Contracts;
using CyveZo.XPlatform.RemoteCommunication.GNR.HearingInstrumentIdentityProvider;
using CyveZo.App.Model;

namespace Gandalf
{
	/*
	 * For remote channel sides given. 
	 * This device manager will deliver HI's that has been BLE negotiated with in USB fitting. 
	 * This device should be used to identify HI's that has been connected to. 
	 */
	internal class RemoteDeviceBLEManager : XBLEManager
	{
		private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RemoteDeviceBLEManager>();

		private IXBLEInvoker _invoker;
		private IReadOnlyList<IHearingInstrument> _connectedInstruments; 

		public RemoteDeviceBLEManager(IBLEManager aManager, IXBLEInvoker aInvoker, IReadOnlyList<IHearingInstrument> connectedInstruments) : base(aManager, aInvoker)
		{
			_invoker = aInvoker;
			_connectedInstruments = connectedInstruments; 
		}

		public override async Task StartScanning(TimeSpan duration, ScanType scanType, params Uuid[] uuids)
		{
			logger.Trace("RemoteDeviceBLEManager::StartScanning");
			// Clears earlier results, so only the instruments delivered by this call are reported.
			ClearDiscoveredDevices();
			await RunLater(); 
		}

		Task RunLater()
		{
			return _invoker.Invoke(async () =>
			{
				// Yields first, so the delivery loop runs as a continuation after the invoked
				// delegate hands control back.
				await Task.Yield();
				var connectionManager = await Singleton.Get<IConnectionManager>();
				logger.Trace("_connectedInstruments.Count = {0}", _connectedInstruments.Count);
				foreach (var instrument in _connectedInstruments)
				{
					logger.Trace("Delivering {0} side instrument", instrument.Side);
					// Guid.Parse throws unless the instrument UUID is in GUID form; the device
					// created here carries the instrument's identity into discovery.
					var bleDevice = _manager.CreateDevice(Guid.Parse(instrument.UUID));
					var hiPlatform = connectionManager.GetHIPlatformBindingForHI(instrument);
					// Instruments without a platform binding are skipped and never reported as
					// found.
					if (hiPlatform != null)
					{
						var package = hiPlatform.CreateHearingInstrumentBLEAdvertisementPackage();
						HandleFoundScannedHIDevice(bleDevice, package, -30);
					}

				}
			});
		}

		public override IHearingInstrumentIdentityProvider CreateIdentityProvider()
		{
			return new RemoteDeviceIdentityProvider(this);
		}

		public override Task StopScanning()
		{
			return base.StopScanning();
		}
	}

	public class RemoteDeviceIdentityProvider : XBLEHearingInstrumentProvider
	{
		public RemoteDeviceIdentityProvider(XBLEManager manager) : base(manager)
		{
		}
		public override async Task<HearingInstrumentIdentity> CreateHearingInstrumentIdentity(IBleDevice device, bool isCharging, int privateLabel, bool isFlexDevice)
        {
			var instrument = await FindInstrumentFromIBleDevice(device);
			// The isCharging and privateLabel arguments passed in are replaced by values read from
			// the matched instrument.
			isCharging = instrument.BatteryChargingState == HIBatteryChargingState.Charging;
			
			privateLabel = instrument.Info.PrivateLabelId;
			if (instrument.FittingData != null)
			{
				var fittingData = new CyveZo.App.HI.DataStructures.FITFittingDataDataStructure(instrument.FittingData);
				var devicekey = CyveZo.App.HI.DataStructures.FITFittingDataDataStructure.CustomType.PURE_AND_FLEX_MODEL_INFORMATION;
				// isFlexDevice keeps the value passed in unless the fitting data holds a non-empty
				// payload of this custom type; in that case its first byte decides, with nonzero
				// meaning true.
				fittingData.CustomPayloadByCustomType.TryGetValue(devicekey, out byte[] customPayload);

				if (customPayload != null && customPayload.Length > 0)
				{
					var pureAndFlexCustomPaylod = customPayload.GetValue(0);
					if (pureAndFlexCustomPaylod != null)
					{
						isFlexDevice = ((byte)pureAndFlexCustomPaylod) != 0;
					}
				}
			}
			return await base.CreateHearingInstrumentIdentity(device, isCharging, privateLabel, isFlexDevice);
		}

        private async Task<IHearingInstrument> FindInstrumentFromIBleDevice(IBleDevice device)
        {
            var hm = await Singleton.Get<IHearingModel>();
            // Matches when the instrument's UUID string equals the Guid's default string form,
            // which is lower-case with hyphens.
            return hm.CurrentHearingSystem.Instruments.FirstOrDefault(i => i.UUID == device.DeviceId.ToString());
        }
    }
}
