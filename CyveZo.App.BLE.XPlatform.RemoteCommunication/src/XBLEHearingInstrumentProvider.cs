/*
 * Builds a HearingInstrumentIdentity from the advertisement data that the manager last stored on a
 * scanned XBLEDevice. The work runs through the manager's IXBLEInvoker, so it reads the wrapper in
 * the same way the scan callback writes to it. Fields come straight from the cached
 * HIAdvertisementPackage, and the caller supplies the charging, private-label and flex values. A
 * device that is not an XBLEDevice yields a completed task whose result is null, not an exception.
 */
using System;
using System.Threading.Tasks;

using CyveZo.App.Common.Logging;
using CyveZo.XPlatform.RemoteCommunication.GNR.HearingInstrumentIdentityProvider;
using CyveZo.XPlatform.Ble.Contracts;
using CyveZo.XPlatform.BleIdentifier;

namespace CyveZo.App.BLE.XPlatform.RemoteCommunication
{


    public class XBLEHearingInstrumentProvider : IHearingInstrumentIdentityProvider, IDisposable
    {
        private readonly XBLEManager _owner;

        public XBLEHearingInstrumentProvider(XBLEManager manager)
        {
            _owner = manager;
        }

        public Task<HearingInstrumentIdentity> GetHearingInstrumentIdentity(IBleDevice device)
        {
            // The interface entry point has no charging, private-label or flex data, so it passes
            // false, 0 and false.
            return CreateHearingInstrumentIdentity(device, false, 0, false);
        }

        public virtual Task<HearingInstrumentIdentity> CreateHearingInstrumentIdentity(
            IBleDevice device,
            bool isCharging,
            int privateLabel,
            bool isFlexDevice)
        {
            // The lambda returns a Task, so Invoke hands that task back unchanged and the method
            // itself stays synchronous.
            return _owner.Invoker.Invoke(() =>
            {
                if (device is XBLEDevice xDevice)
                {
                    // This is the package from the most recent advertisement handled by
                    // XBLEManager.HandleFoundScannedHIDevice for this device.
                    HIAdvertisementPackage advPackage = xDevice.AdvertisementPackage;
                    string serial = advPackage.SerialnumberAsText;
                    CyveZo.XPlatform.BleIdentifier.Brand brand = (CyveZo.XPlatform.BleIdentifier.Brand)advPackage.Brand;
                    string hwPlatform = advPackage.HardwarePlatform;
                    // The advertised receiver configuration is shifted down by one before the
                    // cast; for example, an advertised 1 becomes configuration 0 and an advertised
                    // 2 becomes 1.
                    DeviceConfiguration config = (DeviceConfiguration)(byte)(advPackage.DeviceReceiverConfig - 1);

                    Logger.Debug("AdvertisementPackage.FirmwareVersion={0}", advPackage.FirmwareVersion);

                    return Task.FromResult(new HearingInstrumentIdentity(
                            serial,
                            advPackage.ProductId,
                            advPackage.LastFittedId,
                            brand,
                            advPackage.FirmwareVersion,
                            hwPlatform,
                            config,
                            advPackage.IsLeftSide ? 1 : 0,
                            advPackage.OwnNetworkId,
                            advPackage.OtherNetworkId,
                            isCharging,
                            (int)advPackage.DeviceOptions,
                            privateLabel,
                            advPackage.RieDetectData,
                            false,
                            false,
                            isFlexDevice));
                }
                else
                {
                    // Devices created elsewhere carry no cached advertisement, so they get a null
                    // identity.
                    return Task.FromResult<HearingInstrumentIdentity>(null);
                }
            });
        }

        public void Dispose()
        {
        }

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<XBLEHearingInstrumentProvider>();
    }
}
