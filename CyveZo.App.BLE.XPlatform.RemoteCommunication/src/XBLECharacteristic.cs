/*
 * Adapts a characteristic from the platform BLE library to the app's IBleCharacteristic contract.
 * Read, write, descriptor discovery and notification toggling all run through the Invoker of the
 * XBLEManager, reached through the owner service, then its device, then its BleManager. Library
 * exceptions are rethrown as contract exceptions: a disconnect becomes NotConnectedException, and
 * other device errors become BleCommandException with the same message. While notifications are
 * enabled, the library's OnCharacteristicChanged event is forwarded as NotificationReceived.
 * Discovered descriptors are cached in a list kept across calls. Indications report false, and
 * their methods complete immediately.
 */
using CyveZo.XPlatform.Ble.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Contracts = CyveZo.XPlatform.Ble.Contracts;

namespace CyveZo.App.BLE.XPlatform.RemoteCommunication
{
    internal class XBLECharacteristic : IBleCharacteristic
    {
        private readonly XBLEService _owner;
        private readonly IBLECharacteristics _characteristic;
        /// <summary>
        /// True while Characteristic_OnCharacteristicChanged is subscribed to the library event. It
        /// guards against subscribing or unsubscribing twice.
        /// </summary>
        private bool _notificationEnabled;
        private bool _indicationsEnabled;
        /// <summary>
        /// Cache of wrapped descriptors, filled by DiscoverDescriptors and kept free of duplicate
        /// UUIDs.
        /// </summary>
        private readonly List<IBleDescriptor> _descriptors = new List<IBleDescriptor>();

        public XBLECharacteristic(XBLEService aOwner, IBLECharacteristics aCharacteristic)
        {
            _owner = aOwner;
            _characteristic = aCharacteristic;
        }

        public Uuid Uuid => new Uuid(_characteristic.UUID);

        /// <summary>
        /// Returns whatever data the wrapped characteristic holds at the moment of access; it does
        /// not issue a read.
        /// </summary>
        public IReadOnlyCollection<byte> Value => _characteristic.Data;

        public IBleService Service => _owner;

        public IReadOnlyList<IBleDescriptor> Descriptors => _descriptors;

        public bool CanRead => _characteristic.Properties.HasFlag(BLEProperty.PROPERTY_READ);

        public bool CanWrite => _characteristic.Properties.HasFlag(BLEProperty.PROPERTY_WRITE);

        public bool CanWriteWithoutResponse => _characteristic.Properties.HasFlag(BLEProperty.PROPERTY_WRITE_NO_RESPONSE);

        public bool CanNotify => _characteristic.Properties.HasFlag(BLEProperty.PROPERTY_NOTIFY);

        public bool CanIndicate => false;

        public bool NotificationsEnabled => _notificationEnabled;

        public bool IndicationsEnabled => _indicationsEnabled;

        public event EventHandler<Contracts.Events.NotificationReceivedEventArgs> NotificationReceived;      

        /// <summary>
        /// Handlers are accepted and dropped, so this event never fires.
        /// </summary>
        public event EventHandler<Contracts.Events.IndicationReceivedEventArgs> IndicationReceived
        {
            add
            {

            }

            remove
            {

            }
        }

        public Task DisableIndications()
        {
            return Task.FromResult<object>(null);
        }

        public Task DisableNotifications()
        {
            return (_owner.Device.BleManager as XBLEManager).Invoker.Invoke(() =>
                       {
                           // The flag guard makes repeated calls have no further effect, so the
                           // handler is never removed more than once.
                           if (_notificationEnabled)
                           {
                               _notificationEnabled = false;
                               _characteristic.OnCharacteristicChanged -= Characteristic_OnCharacteristicChanged;
                           }

                           return Task.FromResult<object>(null);
                       });
        }

        public async Task<IEnumerable<IBleDescriptor>> DiscoverDescriptors(params Uuid[] uuids)
        {
            return await (_owner.Device.BleManager as XBLEManager).Invoker.Invoke(async () =>
                       {
                           try
                           {
                               // A descriptor is wrapped only if no cached descriptor has the same
                               // UUID, so repeated discovery keeps the existing XBLEDescriptor
                               // instances.
                               foreach (var descriptor in await _characteristic.DiscoverDescriptors())
                               {
                                   if (!_descriptors.Any(e => descriptor.UUID == e.Uuid.Value))
                                   {
                                       _descriptors.Add(new XBLEDescriptor(this, descriptor));
                                   }
                               }

                               // With filter UUIDs, only the matching cached descriptors are
                               // returned. With none, the cache list itself is returned, not a
                               // copy, and later discoveries change it.
                               if (uuids.Length > 0)
                               {
                                   return _descriptors.FindAll(e => uuids.Contains(e.Uuid));
                               }
                               else
                               {
                                   return _descriptors;
                               }
                           }
                           catch (BLEDeviceDisconnectedException ex)
                           {
                               throw new CyveZo.XPlatform.Ble.Contracts.Exceptions.NotConnectedException("Disconnected", ex);
                           }
                           catch (BLEDeviceException ex)
                           {
                               throw new CyveZo.XPlatform.Ble.Contracts.Exceptions.BleCommandException(ex.Message, ex);
                           }
                       });

        }
        
        public Task EnableIndications()
        {
            return Task.FromResult<object>(null);
        }

        public Task EnableNotifications()
        {
            return (_owner.Device.BleManager as XBLEManager).Invoker.Invoke(() =>
                       {
                           // The flag guard adds the changed handler only once, however often this
                           // is called.
                           if (!_notificationEnabled)
                           {
                               _notificationEnabled = true;
                               _characteristic.OnCharacteristicChanged += Characteristic_OnCharacteristicChanged;
                           }

                           return Task.FromResult<object>(null);
                       });
        }

        public async Task<byte[]> Read()
        {
            return await (_owner.Device.BleManager as XBLEManager).Invoker.Invoke(async () =>
              {
                  try
                  {
                      // Data is returned only after the read task completes.
                      await _characteristic.Read();
                      return _characteristic.Data;
                  }
                  catch (BLEDeviceDisconnectedException ex)
                  {
                      throw new CyveZo.XPlatform.Ble.Contracts.Exceptions.NotConnectedException("Disconnected", ex);
                  }
                  catch (BLEDeviceException ex)
                  {
                      throw new CyveZo.XPlatform.Ble.Contracts.Exceptions.BleCommandException(ex.Message, ex);
                  }
              });
        }

        public async Task Write(byte[] value, bool writeWithoutResponse)
        {
            await (_owner.Device.BleManager as XBLEManager).Invoker.Invoke(async () =>
            {
                try
                {
                    // When the manager forces reliable writes, every write is awaited with a
                    // response, whatever writeWithoutResponse says.
                    bool forceWriteReliable = (_owner.Device.BleManager as XBLEManager)?.ForceWriteReliable ?? false;
                    // Cases: without-response requested and not forced goes to fire-and-forget
                    // with false. Without-response not requested is awaited with true.
                    // Without-response requested but forced is awaited with true. So the awaited
                    // branch always passes true.
                    if (writeWithoutResponse && !forceWriteReliable)
                    {
                        // Not awaited, so this method can complete before the write does. A
                        // failure is logged by FireAndForgetSafeAsync and does not reach the catch
                        // blocks below.
                        _characteristic.Write(value, !writeWithoutResponse).FireAndForgetSafeAsync();                        
                    }
                    else
                    {
                        await _characteristic.Write(value, !writeWithoutResponse || forceWriteReliable);
                    }
                }
                catch (BLEDeviceDisconnectedException ex)
                {
                    throw new CyveZo.XPlatform.Ble.Contracts.Exceptions.NotConnectedException("Disconnected", ex);
                }
                catch (BLEDeviceException ex)
                {
                    throw new CyveZo.XPlatform.Ble.Contracts.Exceptions.BleCommandException(ex.Message, ex);
                }
            }); 
        }

        public CharProperties Properties => _characteristic.Properties.ToCharProperties();

        /// <summary>
        /// Raises NotificationReceived through the Invoker with the device, not the characteristic,
        /// as sender. The args carry this wrapper and Value as it stands at dispatch time.
        /// </summary>
        private void Characteristic_OnCharacteristicChanged(IBLECharacteristics characteristics)
        {         
            (_owner.Device.BleManager as XBLEManager).Invoker.Invoke<object>(() =>
                    {
                        NotificationReceived?.Invoke(_owner.Device, new Contracts.Events.NotificationReceivedEventArgs(this, Value));

                        return null;
                    });
           
        }
    }
}
