/*
 * Adapts a device from the platform BLE library to the app's IBleDevice contract. Connect,
 * Disconnect, service discovery and MTU negotiation run through the owning XBLEManager's Invoker
 * and map library exceptions to contract exceptions. Connect attaches handlers for the library's
 * name and state events. The state handler raises StateChanged; on disconnect it also clears the
 * service cache, raises Disconnected and detaches, after which State reports Disconnected. RSSI
 * readings are averaged in blocks of five to derive SignalStrength. Connection time is traced with
 * the tracer obtained in the constructor.
 */
using CyveZo.XPlatform.Ble.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Contracts = CyveZo.XPlatform.Ble.Contracts;

namespace CyveZo.App.BLE.XPlatform.RemoteCommunication
{
    internal class XBLEDevice : IBleDevice
    {
        private IBLEDevice _device;
        /// <summary>
        /// Holds up to five RSSI samples, which are averaged into _lastAverageRSSI once all five
        /// slots are filled.
        /// </summary>
        private int[] _collectionOfRssi = new int[5];
        private int _lastAverageRSSI;
        private int _rssiIndex;
        private List<IBleService> _services = new List<IBleService>();
        /// <summary>
        /// The state seen at the last state event, passed as the previous state in
        /// StateChangeEventArgs.
        /// </summary>
        private DeviceState _lastState;
        private XBLEManager _bleManager;
        /// <summary>
        /// Set by Attach and cleared by Detach. While false, State reports Disconnected whatever
        /// the library says.
        /// </summary>
        private bool _attached;
        private readonly App.Tracing.ITracer _tracer;

        public Guid DeviceId => _device.UUID;

        public event EventHandler<Contracts.Events.DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Handlers are discarded, so this event and the two below never fire.
        /// </summary>
        public event EventHandler<Contracts.Events.MtuSizeChangedEventArgs> MtuSizeChanged
        {
            add
            {

            }

            remove
            {

            }
        }

        public event EventHandler<Contracts.Events.NameChangedEventArgs> NameChanged;

        public event EventHandler<Contracts.Events.StateChangeEventArgs> StateChanged;
        public event EventHandler<CyveZo.XPlatform.Ble.Contracts.Events.ConnectionParametersUpdateEventArgs> ConnectionParameterUpdate
        {
            add
            {

            }

            remove
            {

            }
        }

        public event EventHandler<CyveZo.XPlatform.Ble.Contracts.Events.PacketLengthUpdateEventArgs> PacketLengthUpdate
        {
            add
            {

            }

            remove
            {

            }
        }

        private event EventHandler<Contracts.Events.SignalStrengthChangedEventArgs> _signalStrengthChanged;        

        /// <summary>
        /// Adding a handler also subscribes to the library's RSSI event, and removing one
        /// unsubscribes. Readings feed Rssi, which raises _signalStrengthChanged.
        /// </summary>
        public event EventHandler<Contracts.Events.SignalStrengthChangedEventArgs> SignalStrengthChanged
        {
            add
            {
                _signalStrengthChanged += value;
                _device.OnRSSIReceived += Device_OnRSSIReceived;
            }

            remove
            {
                _signalStrengthChanged -= value;
                _device.OnRSSIReceived -= Device_OnRSSIReceived;
            }
        }

        private void Device_OnRSSIReceived(IBLEDevice device, float rssi)
        {
            Rssi = (int)rssi;
        }

        /// <summary>
        /// Subtracts the 3-byte ATT header from the MTU, so an MTU of 23 gives 20 bytes of payload.
        /// </summary>
        public int MtuSize => (int)_device.MTU - 3;

        public HIAdvertisementPackage AdvertisementPackage
        {
            get;
            set;
        }

        public int Rssi
        {
            get
            {
                // Returns the last block average, not the latest sample. It stays 0, which
                // GetSignalStrength rates High, until the first block is averaged.
                return _lastAverageRSSI;
            }

            internal set
            {
                // The first five calls fill the buffer. The sixth resets the index and averages
                // the five stored samples, raising the event only if the strength band changes.
                // Example: -60, -65, -70, -75 and -80 average to -70, which is Medium.
                if (_rssiIndex < _collectionOfRssi.Length)
                {
                    _collectionOfRssi[_rssiIndex++] = value;
                }
                else
                {
                    _rssiIndex = 0;

                    // Captured before the average changes, so the comparison below sees the old
                    // band.
                    Contracts.SignalStrength lastStrength = this.SignalStrength;

                    _lastAverageRSSI = (int)_collectionOfRssi.Average();
                    if (lastStrength != SignalStrength)
                    {
                        this._signalStrengthChanged?.Invoke(this, new Contracts.Events.SignalStrengthChangedEventArgs(this.SignalStrength));
                    }
                }
            }
        }

        public string Name => _device.Name;

        public DeviceState State
        {
            get
            {
                if (_attached)
                {
                    // Library states not listed here, and any state while detached, map to
                    // Disconnected.
                    switch (_device.State)
                    {
                        case BLEDeviceState.BLE_DEVICE_CONNECTED:
                            return DeviceState.Connected;

                        case BLEDeviceState.BLE_DEVICE_DISCONNECTED:
                            return DeviceState.Disconnected;

                        case BLEDeviceState.BLE_DEVICE_CONNECTING:
                            return DeviceState.Connecting;
                    }
                }

                return DeviceState.Disconnected;
            }
        }

        public IReadOnlyList<IBleService> Services
        {
            get
            {
                return _services;
            }
        }

        public IBleManager BleManager
        {
            get
            {
                return _bleManager;
            }
        }

        public SignalStrength SignalStrength
        {
            get
            {
                return GetSignalStrength(_lastAverageRSSI);
            }
        }

        public bool IsBonded => throw new NotSupportedException();

        public XBLEDevice(XBLEManager aOwner, IBLEDevice aDevice)
        {
            this._bleManager = aOwner;
            this._device = aDevice;
            // _attached is still false here, so _lastState always starts as Disconnected.
            this._lastState = State;

            // Blocks the constructing thread until the tracer singleton is available.
            var task = App.Common.Singleton.Get<App.Tracing.ITracer>();
            task.Wait();
            _tracer = task.Result;
        }

        private void Device_OnDeviceNameChanged(IBLEDevice device)
        {
            NameChanged?.Invoke(this, new Contracts.Events.NameChangedEventArgs(device.Name));
        }

        private void Device_OnDeviceStateChanged(IBLEDevice stateDevice)
        {
            // The previous state comes from _lastState. The new one is read through State, which
            // still sees _attached as true because Detach has not run yet.
            StateChanged?.Invoke(this, new Contracts.Events.StateChangeEventArgs(_lastState, State));

            _lastState = State;

            if (stateDevice.State == BLEDeviceState.BLE_DEVICE_DISCONNECTED)
            {
                // Services are dropped so that a reconnect must discover them again. Detach then
                // makes State report Disconnected and stops name and state events until the next
                // Connect.
                _services.Clear();
                Disconnected?.Invoke(this, new Contracts.Events.DisconnectedEventArgs(0x01));
                Detach();
            }

            if (stateDevice.State == BLEDeviceState.BLE_DEVICE_CONNECTED)
            {
                _tracer.Finish("LiveAssistance.Connect");
            }
        }

        public Task Connect(CancellationToken token)
        {
            // This trace is finished by the state handler when Connected is reached, or directly
            // below if the device is already connected.
            _tracer.CreateAndStart("LiveAssistance.Connect", true);
            _tracer.Log("LiveAssistance.Connect", "XBLEDevice.Connect start");

            return _bleManager.Invoker.Invoke<Task>(() =>
            {
                try
                {
                    // Attach runs before the connected check so the state handler is subscribed
                    // before the connection attempt can raise any event.
                    Attach();

                    //if already connected we just return a completed task
                    if (_device.State == BLEDeviceState.BLE_DEVICE_CONNECTED)
                    {
                        // Calling the handler directly gives subscribers a StateChanged event even
                        // though the library reports no change.
                        Device_OnDeviceStateChanged(_device);
                        _tracer.Finish("LiveAssistance.Connect");
                        return Task.FromResult<object>(null);
                    }
                    else
                    {
                        // Only exceptions thrown synchronously by this call reach the catch
                        // blocks. The returned task goes to the caller unchanged.
                        return _device.Connect(-1, true, default(System.Threading.CancellationToken));
                    }
                }
                catch (BLEDeviceDisconnectedException ex)
                {
                    _tracer.Log("LiveAssistance.Connect", "BLEDeviceDisconnectedException: " + ex.Message);
                    throw new CyveZo.XPlatform.Ble.Contracts.Exceptions.ConnectionException("Could not connect", ex);
                }
                catch (BLEDeviceException ex)
                {
                    _tracer.Log("LiveAssistance.Connect", "BLEDeviceException: " + ex.Message);
                    throw new CyveZo.XPlatform.Ble.Contracts.Exceptions.BleCommandException(ex.Message, ex);
                }
            });

        }

        public async Task Disconnect()
        {
            await (_bleManager.Invoker.Invoke(async () =>
            {
                try
                {
                    await _device.Disconnect();
                }
                catch (BLEDeviceDisconnectedException ex)
                {
                    throw new CyveZo.XPlatform.Ble.Contracts.Exceptions.NotConnectedException("Disconnected", ex);
                }
                catch (BLEDeviceException ex)
                {
                    throw new CyveZo.XPlatform.Ble.Contracts.Exceptions.BleCommandException(ex.Message, ex);
                }
            }));
        }

        public async Task<IEnumerable<IBleService>> DiscoverServices(params Uuid[] uuid)
        {
            return await (_bleManager.Invoker.Invoke(async () =>
                      {
                          try
                          {
                              // If every requested UUID already has a cached service, no discovery
                              // runs. Requesting two UUIDs with only one cached gives a count of
                              // 1, not 2, so the device is queried.
                              if (uuid.Length > 0)
                              {
                                  var fromCachedServices = _services.FindAll(e => uuid.Contains(e.Uuid));

                                  //If we find the Services in the cache we return them
                                  if (fromCachedServices.Count == uuid.Length)
                                  {
                                      return fromCachedServices;
                                  }

                              }

                              // An empty UUID array passes an empty list to the library. A service
                              // is wrapped only if its UUID is not cached, so existing XBLEService
                              // instances are kept.
                              foreach (var service in await _device.DiscoverServices(uuid.Select(e => e.Value).ToList()))
                              {
                                  if (!_services.Any(e => service.UUID == e.Uuid.Value))
                                  {
                                      _services.Add(new XBLEService(this, service));
                                  }
                              }

                              if (uuid.Length > 0)
                              {
                                  return _services.FindAll(e => uuid.Contains(e.Uuid));
                              }
                              else
                              {
                                  // Returns the cache list itself, which later discoveries,
                                  // ForgetServices and disconnects modify.
                                  return _services;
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
                      }));
        }

        public Task ForgetServices()
        {
            // Clears only the local cache, outside the Invoker. The next DiscoverServices queries
            // the device again.
            _services.Clear();
            return Task.FromResult<object>(null);
        }

        public Task<int> NegotiateMtu()
        {
            return (_bleManager.Invoker.Invoke(async () =>
            {
                try
                {
                    // Requests an MTU of 512 and reports the granted value minus the 3-byte ATT
                    // header, matching MtuSize.
                    return (int)await _device.RequestMTU(512) - 3;
                }
                catch (BLEDeviceDisconnectedException ex)
                {
                    throw new CyveZo.XPlatform.Ble.Contracts.Exceptions.NotConnectedException("Disconnected", ex);
                }
                catch (BLEDeviceException ex)
                {
                    throw new CyveZo.XPlatform.Ble.Contracts.Exceptions.BleCommandException(ex.Message, ex);
                }
            }));

        }

        /// <summary>
        /// Completes immediately without changing anything on the device.
        /// </summary>
        public Task UpdatePacketLength(int requestedLength)
        {
            return Task.FromResult<object>(null);
        }

        private Contracts.SignalStrength GetSignalStrength(int rssi)
        {
            // Each band excludes its lower bound: -68 is High, -69 to -78 is Medium, and -79 or
            // below is Low.
            if (rssi > -69)
            {
                return Contracts.SignalStrength.High;
            }
            else if (rssi > -79)
            {
                return Contracts.SignalStrength.Medium;
            }
            else
            {
                return Contracts.SignalStrength.Low;
            }
        }

        private void Attach()
        {
            _attached = true;
            // Removing before adding keeps a single subscription per event across repeated Connect
            // calls.
            _device.OnDeviceNameChanged -= Device_OnDeviceNameChanged;
            _device.OnDeviceStateChanged -= Device_OnDeviceStateChanged;

            _device.OnDeviceNameChanged += Device_OnDeviceNameChanged;
            _device.OnDeviceStateChanged += Device_OnDeviceStateChanged;
        }

        private void Detach()
        {
            // Clearing the flag makes State report Disconnected from now on.
            _attached = false;
            _device.OnDeviceNameChanged -= Device_OnDeviceNameChanged;
            _device.OnDeviceStateChanged -= Device_OnDeviceStateChanged;
        }

        public Task<IDeviceIdentity> PerformBonding(string passcode)
        {
            throw new NotSupportedException();
        }

        public Task<ICoChannel> CreateCoChannel(int psm)
        {
            throw new NotSupportedException();
        }
    }
}
