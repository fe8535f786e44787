/*
 * Exposes one platform GATT service as an IBleService and keeps a cache of XBLECharacteristic
 * wrappers. Discovery runs through the owning manager's invoker. When every requested UUID is
 * already cached, it answers from the cache without a platform call. Otherwise it asks the
 * platform, adds only characteristics whose UUID is not yet cached, and returns the filtered
 * cache. Platform disconnect errors and device errors are rethrown as the contract's
 * NotConnectedException and BleCommandException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CyveZo.XPlatform.Ble.Contracts;
using CyveZo.XPlatform.Ble.Contracts.Exceptions;
using CyveZo.XPlatform.BleIdentifier;

namespace CyveZo.App.BLE.XPlatform.RemoteCommunication
{
    internal class XBLEService : IBleService
    {
        private readonly XBLEDevice _owner;
        private readonly IBLEService _service;
        private List<IBleCharacteristic> _characteristics = new List<IBleCharacteristic>();
        private List<IBleService> _includedServices = new List<IBleService>();

        public XBLEService(XBLEDevice aOwner, IBLEService aService)
        {
            _owner = aOwner;
            _service = aService;
        }

        /// <summary>
        /// Builds a new Uuid value from the platform UUID on every access.
        /// </summary>
        public Uuid Uuid => new Uuid(_service.UUID);

        public IBleDevice Device => _owner;

        public IReadOnlyList<IBleCharacteristic> Characteristics => _characteristics;

        public IReadOnlyList<IBleService> IncludedServices => _includedServices;

        public async Task<IEnumerable<IBleCharacteristic>> DiscoverCharacteristics(params Uuid[] uuids)
        {
            return await (_owner.BleManager as XBLEManager).Invoker.Invoke(async () =>
            {
                try
                {
                    if (uuids.Length > 0)
                    {
                        var found = _characteristics.FindAll(e => uuids.Contains(e.Uuid));
                        // Counts must match exactly; for example, requesting A and B with only A
                        // cached gives 1 against 2 and falls through to the platform. A repeated
                        // UUID such as A, A can never match, because the cache holds at most one
                        // A.
                        if (found.Count == uuids.Length)
                        {
                            return found;
                        }
                    }

                    // With no UUIDs requested, the platform receives an empty filter, and the
                    // whole cache is returned below.
                    foreach (var discoveredCh in await _service.DiscoverCharacteristics(uuids.Select(e => e.Value).ToList()))
                    {
                        // Deduplicates by UUID value, so repeated discovery keeps the existing
                        // wrapper objects instead of adding copies.
                        if (!_characteristics.Any(e => discoveredCh.UUID == e.Uuid.Value))
                        {
                            _characteristics.Add(new XBLECharacteristic(this, discoveredCh));
                        }
                    }

                    return uuids.Length > 0 ? _characteristics.FindAll(e => uuids.Contains(e.Uuid)) : _characteristics;
                }
                catch (BLEDeviceDisconnectedException ex)
                {
                    throw new NotConnectedException("Disconnected", ex);

                }
                catch (BLEDeviceException ex)
                {
                    throw new BleCommandException(ex.Message, ex);
                }
            });
        }

        public Task<IEnumerable<IBleService>> DiscoverIncludedServices()
        {
            // Makes no platform call; it returns whatever _includedServices holds right now.
            return Task.FromResult(_includedServices.AsEnumerable());
        }
    }
}
