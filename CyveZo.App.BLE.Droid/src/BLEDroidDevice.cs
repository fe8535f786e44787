/*
 * Wraps one Android Bluetooth device as an IBLEDevice: it connects through the owning manager,
 * holds the GATT handle and turns Android's callback-driven GATT work into awaitable results. Each
 * GATT operation is handed to the owner with AddToQueue as a closure that checks the connection
 * again when it runs. Internal entry points such as OnMTUResponse, DiscoveryDone, DiscoveryFailed,
 * BondedStateUpdated, StateChanged and OnRSSI record results and set the wait handles that callers
 * block on, with fixed timeouts for MTU and discovery. StateChanged is the hub for disconnects: it
 * drops services, releases pending waits and restores the MTU to 23.
 */
namespace CyveZo.App.BLE.Droid
{
	using Android.OS;
	using Java.Util;
	using CyveZo.App.Common;
	using CyveZo.App.Common.Logging;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;

	using bt = Android.Bluetooth;

	internal class BLEDroidDevice : IBLEDevice
	{
		/* This class represent the virtual device connected to the android bluetooth */

		public enum ConnectionMethod { Auto, Direct}

		public event DeviceNameChanged OnDeviceNameChanged;

		public event DeviceStateChanged OnDeviceStateChanged;

		//Device bond state
		public event DeviceBondStateChanged OnDeviceBondStateChanged;

		//constants
		private static readonly ILogger logger = LogProvider.LogManager.GetLogger<BLEDroidDevice>();

		/// <summary>
		/// Both values are milliseconds passed to WaitOne; on expiry RequestMTU reports its queued
		/// action back to the owner, and DiscoverServices goes on to its empty-services check.
		/// </summary>
		private const int MtuRequestWaitTimeout = 15000;   // ms
		private const int ServiceDiscoveryWaitTimeout = 15000; // ms

		/// <summary>
		/// Set by StateChanged at the end of every change it acts on; Connect waits on it for the
		/// outcome and Disconnect waits on it for the drop.
		/// </summary>
		private readonly ManualResetEventSlim _manualResetEvent = new ManualResetEventSlim(false); // block/wait for disconnects
		/// <summary>
		/// Reset when bonding starts, and set on a bonding error, on reaching Bonded or None, and
		/// on a disconnect.
		/// </summary>
		private readonly EventWaitHandle _bondStateHandle = new EventWaitHandle(false, EventResetMode.ManualReset); // block for bonding event
		/// <summary>
		/// Released by DiscoveryDone, DiscoveryFailed or a disconnect seen in StateChanged;
		/// DiscoverServices waits on it.
		/// </summary>
		private readonly EventWaitHandle _discoverServicesHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
		/// <summary>
		/// Set by OnMTUResponse, by a queued MTU request that finds the link down, or by a
		/// disconnect.
		/// </summary>
		private readonly EventWaitHandle _mtuSizeHandler = new EventWaitHandle(false, EventResetMode.ManualReset);

		/// <summary>
		/// Keyed by service UUID, filled by DiscoveryDone and cleared on disconnect, so an empty
		/// map is what makes DiscoverServices run a fresh discovery.
		/// </summary>
		private readonly Dictionary<Guid, IBLEService> _services = new Dictionary<Guid, IBLEService>();

		/// <summary>
		/// StateChanged puts this back to 23 whenever it sees the device as Disconnected.
		/// </summary>
		private uint _mtuSize = 23; // default size and what iOS gives

		/// <summary>
		/// Last mapped bond state seen by BondedStateUpdated, compared with the live BondedState so
		/// the change event fires once per change.
		/// </summary>
		private BLEBondState _bondedState = BLEBondState.Unknown;

		private readonly BLEDroidManager _owner;

		/// <summary>
		/// Static, so bonding is serialized across every device instance, not just within this one.
		/// </summary>
		private static AsyncLock _bondingLock = new AsyncLock();
		private readonly AsyncLock _openChannelLock = new AsyncLock();

		internal readonly bt.BluetoothDevice device;

		/// <summary>
		/// Null until the first Connect and again after Disconnect; State reports Disconnected
		/// whenever this is null.
		/// </summary>
		internal bt.BluetoothGatt gattDevice;

		/// <summary>
		/// Set by an explicit Disconnect and cleared by Connect; StateChanged uses it to choose
		/// between closing the handle and waiting for a reconnect, and DiscoverServices skips its
		/// reconnect when it is set.
		/// </summary>
		internal bool disconnected;

		private CancellationTokenSource _bondingCancellationTokenSource;

		/// <summary>
		/// True from the moment a queued RequestMTU action runs until the next OnMTUResponse, which
		/// uses it to tell a requested change from any other MTU response.
		/// </summary>
		private bool _requestedMtu;

		private ConnectionMethod _preferredConnectionMethod;

		/// <summary>
		/// Last State acted on by StateChanged, so repeated calls with no change do nothing unless
		/// forced.
		/// </summary>
		private BLEDeviceState _lastState;
		/// <summary>
		/// Outcome of the latest discovery, written by DiscoveryDone or DiscoveryFailed and read by
		/// DiscoverServices after its wait.
		/// </summary>
		private bool discoverSuccess = true;
		/// <summary>
		/// Serializes discovery so concurrent DiscoverServices calls start only one.
		/// </summary>
		private readonly AsyncLock _discoverLock = new AsyncLock();

		// RSSI
		private event RSSINotify onRSSIReceived; //Event to be raised

		/// <summary>
		/// Subscribing goes through AddRSSINotificationListener, so the first subscriber starts the
		/// RSSI read loop that OnRSSI keeps going.
		/// </summary>
		public event RSSINotify OnRSSIReceived
		{
			// event accessors
			add
			{
				AddRSSINotificationListener(value);
			}
			remove
			{
				RemoveRSSINotificationListener(value);
			}
		}

		private bool _reconnectOnDisconnect = true;

		internal BLEDroidDevice(BLEDroidManager owner, bt.BluetoothDevice device)
		{
			this._owner = owner;
			this.device = device;
		}

		/// <summary>
		/// The connection is checked twice, before queuing and again when the queued action runs,
		/// because the link can drop in between; either failure calls ReadFailed on the
		/// characteristic instead of using the GATT handle.
		/// </summary>
		internal void RequestRead(BLEDroidCharacteristics characteristic)
		{
			if (State == BLEDeviceState.Connected)
			{
				//Post request to queue to make sure the task is running on the main thread
				_owner.AddToQueue(this, () =>
				{
					if (State == BLEDeviceState.Connected)
					{
						logger.Trace("{0} " + nameof(RequestRead) + " {1}", UUID, characteristic.UUID);

						gattDevice.ReadCharacteristic(characteristic.characteristic);
					}
					else
					{
						characteristic.ReadFailed();
					}
				}, nameof(RequestRead));
			}
			else
			{
				logger.Trace("{0} ReadFailed {1}", UUID, characteristic.UUID);
				characteristic.ReadFailed();
			}
		}

		/// <summary>
		/// The bytes come from calling dataSource only when the queued action runs, so they reflect
		/// values at send time; with reliable false the characteristic keeps whatever write type it
		/// already had.
		/// </summary>
		internal void RequestWrite(BLEDroidCharacteristics characteristic, DataToWrite dataSource, bool reliable)
		{
			if (State == BLEDeviceState.Connected)
			{
				_owner.AddToQueue(this, () =>
				{
					if (State == BLEDeviceState.Connected)
					{
						var data = dataSource();
						characteristic.characteristic.SetValue(data);

						if (reliable)
						{
							characteristic.characteristic.WriteType = bt.GattWriteType.Default;
						}

						logger.Trace("{0} RequestWrite {1} {2}", UUID, characteristic.UUID, new LogArgumentDeferred(() => BitConverter.ToString(data)));

						gattDevice.WriteCharacteristic(characteristic.characteristic);
						// Cached only after WriteCharacteristic has been issued, and only on the
						// connected path.
						characteristic.value = data; // cache
					}
					else
					{
						// Callback with a failure, because we couldn't write
						characteristic.WriteFailed();
					}
				}, "RequestWrite 1");
			}
			else
			{
				logger.Trace("{0} WriteFailed {1}", UUID, characteristic.UUID);
				characteristic.WriteFailed();
			}
		}

		/// <summary>
		/// Unlike the other overload, the value is set on the characteristic right away, before
		/// queuing, and no trace line is written.
		/// </summary>
		internal void RequestWrite(BLEDroidCharacteristics characteristic, byte[] data, bool reliable)
		{
			if (State == BLEDeviceState.Connected)
			{
				characteristic.characteristic.SetValue(data);

				_owner.AddToQueue(this, () =>
				{
					if (State == BLEDeviceState.Connected)
					{
						if (reliable)
						{
							characteristic.characteristic.WriteType = bt.GattWriteType.Default;
						}

						gattDevice.WriteCharacteristic(characteristic.characteristic);

						characteristic.value = data; // cache
					}
					else
					{
						characteristic.WriteFailed();
					}
				}, "RequestWrite 2");
			}
			else
			{
				characteristic.WriteFailed();
			}
		}

		/// <summary>
		/// Copies in enumeration order; for example the list 01 00 becomes a two-byte array 01 00,
		/// and an empty list gives an empty array.
		/// </summary>
		internal byte[] IListToBytes(IList<byte> bts)
		{
			byte[] ba = new byte[bts.Count];
			int i = 0;
			foreach (byte b in bts)
			{
				ba[i++] = b;
			}
			return ba;
		}

		/// <summary>
		/// Needs the descriptor whose UUID equals GNConstants.CCDescriptor; when it is absent, when
		/// there is no GATT handle or when not connected, nothing is sent and no failure is
		/// reported. The descriptor is written only if SetCharacteristicNotification returns true.
		/// </summary>
		internal void SetNotificationValue(BLEDroidCharacteristics c, IList<byte> value, bool on)
		{
			if (State == BLEDeviceState.Connected)
			{
				var de = c.Descriptors.Find(e => e.UUID.Equals(GNConstants.CCDescriptor)) as BLEDroidDescriptor;
				if (de != null && gattDevice != null)
				{
					_owner.AddToQueue(this, () =>
					{
						if (State == BLEDeviceState.Connected)
						{
							if (gattDevice.SetCharacteristicNotification(c.characteristic, on))
							{
								de.descriptor.SetValue(IListToBytes(value));
								gattDevice.WriteDescriptor(de.descriptor);
							}
						}
					}, "SetNotificationValue");
				}
			}
		}

		internal void RegisterForUpdates(BLEDroidCharacteristics c)
		{
			// Uses Android's predefined enable value for the descriptor together with turning
			// local notification on.
			SetNotificationValue(c, bt.BluetoothGattDescriptor.EnableNotificationValue, true);
		}

		internal void UnregisterForUpdates(BLEDroidCharacteristics c)
		{
			// Uses Android's predefined disable value and turns local notification off in the same
			// queued step.
			SetNotificationValue(c, bt.BluetoothGattDescriptor.DisableNotificationValue, false);
		}

		/// <summary>
		/// Returns at once if already connected. The first connect asks the owner to create the
		/// GATT handle and records autoConnect as the preferred method; later ones reconnect the
		/// existing handle. It then waits off the caller's thread for StateChanged, the timeout (-1
		/// means no limit) or cancellation, which surfaces as an exception, and returns State as it
		/// is then, so a timeout just yields a state other than Connected.
		/// </summary>
		public async Task<BLEDeviceState> Connect(int timeout = -1, bool autoConnect = true, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Cleared first so StateChanged treats any later drop as unplanned instead of closing
			// the handle.
			disconnected = false;
			if (State == BLEDeviceState.Connected)
			{
				return State;
			}

			_manualResetEvent.Reset(); // reset to block

			if (gattDevice == null)
			{
				PreferredConnectionMethod = autoConnect ? ConnectionMethod.Auto : ConnectionMethod.Direct;
				logger.Trace("PreferredConnectionMethod before connect => PreferredConnectionMethod : "+PreferredConnectionMethod.ToString()+ " autoConnect : "+ autoConnect.ToString());
				gattDevice = _owner.Connect(this, autoConnect);
			}
			else
			{
				gattDevice.Connect();
			}

			await Task.Run(() =>
			{
				return _manualResetEvent.Wait(timeout, cancellationToken);
			}, cancellationToken);

			return State;
		}

		/// <summary>
		/// Skips the request when disconnected or when size already matches. Otherwise it queues
		/// the request and waits up to 15 s, then returns whatever _mtuSize holds: if OnMTUResponse
		/// is called with 128 after asking for 185, the result is 128, and after a timeout it is
		/// the old size.
		/// </summary>
		public async Task<uint> RequestMTU(uint size)
		{
			if (State == BLEDeviceState.Disconnected)
			{
				return _mtuSize;
			}

			if (size == _mtuSize)
			{
				return _mtuSize;
			}
			// Reset before queuing so the wait below does not return on a signal left over from an
			// earlier response or disconnect.
			_mtuSizeHandler.Reset();
			_owner.AddToQueue(this, () =>
			{
				_requestedMtu = true;
				_mtuSizeHandler.Reset();
				if (State == BLEDeviceState.Connected)
				{
					logger.Trace("Requesting MTU");
					gattDevice.RequestMtu((int)size);
				}
				else
				{
					logger.Trace("RequestMTU not connected!");
					// Set so the waiting caller returns at once with the current size instead of
					// running out the timeout.
					_mtuSizeHandler.Set();
				}
			}, "RequestMTU");

			await Task.Run(() =>
			{
				if (!_mtuSizeHandler.WaitOne(MtuRequestWaitTimeout))
				{
					logger.Trace("RequestMTU request timeout!");
					// Reported to the owner under the same RequestMTU tag used when the action was
					// queued.
					_owner.PopAction(this, "RequestMTU");
				}
			});
			return _mtuSize;
		}

		public async Task<IBLEL2CAPChannel> OpenL2CAPChannel(int psm)
		{
			// Only one channel opens at a time per device; the insecure L2CAP socket for the PSM
			// is connected before it is wrapped.
			using (await _openChannelLock.LockAsync())
			{
				var socket = device.CreateInsecureL2capChannel(psm);

				await socket.ConnectAsync();

				return new Peripheral.BLEDroidL2CapChannel(psm, socket);
			}
		}

		/// <summary>
		/// Stores the size and releases RequestMTU's wait whatever started the response, then
		/// returns whether a RequestMTU request was pending, clearing that flag so a second
		/// response returns false.
		/// </summary>
		internal bool OnMTUResponse(int size)
		{
			logger.Trace("{0} OnMTUResponse {1} -> {2}", UUID, size, _requestedMtu);

			var _userMtu = _requestedMtu;
			_requestedMtu = false;

			_mtuSize = (uint)size;
			_mtuSizeHandler.Set();

			return _userMtu;
		}

		public uint MTU
		{
			get
			{
				return _mtuSize;
			}
		}

		/// <summary>
		/// Same value as MTU in a completed task; no request is made.
		/// </summary>
		public Task<int> GetMTU()
		{
			return Task.FromResult((int)_mtuSize);
		}

		/// <summary>
		/// Call this function to disconnect any device connection
		/// </summary>
		public async Task<BLEDeviceState> Disconnect()
		{
			logger.Trace("{0} Disconnect explicit called", device.Address);

			// A second call returns immediately; the flag also tells StateChanged not to wait for
			// a reconnect.
			if (disconnected)
				return State;

			disconnected = true;
			if (gattDevice != null)
			{
				// The handle is taken out of the field first, so StateChanged finds no handle of
				// its own to close and this copy is closed exactly once, after the forced state
				// update.
				var cacheGatt = gattDevice;
				gattDevice = null;

				if (State != BLEDeviceState.Disconnected)
				{
					_manualResetEvent.Reset(); // block
					cacheGatt.Disconnect();

					await Task.Run(() =>
					{
						_manualResetEvent.Wait();
					});
				}

				// Forced so the disconnect cleanup (queue emptied, services dropped, waits
				// released, event raised) runs even if Disconnected was already the last recorded
				// state.
				StateChanged(true);

				cacheGatt?.Close();

				cacheGatt = null;
			}

			return State;
		}

		/// <summary>
		/// Wraps each GATT service, keeping the first per UUID and leaving entries that already
		/// exist, then marks discovery successful and wakes DiscoverServices.
		/// </summary>
		internal void DiscoveryDone()
		{
			foreach (var s in gattDevice.Services)
			{
				logger.Trace("{0} Adding service {1}", UUID, s.Uuid);

				var service = new BLEDroidService(this, s);
				if (!_services.ContainsKey(service.UUID))
				{
					_services.Add(service.UUID, service);
				}
			}

			discoverSuccess = true;
			_discoverServicesHandle.Set();
		}

		internal void DiscoveryFailed()
		{
			discoverSuccess = false;
			_discoverServicesHandle.Set();
		}

		/// <summary>
		/// Calls the BluetoothGatt method named refresh through Java reflection on a worker thread;
		/// any exception, including one from a null gattDevice, is logged as a warning and
		/// swallowed, so callers get no signal of success.
		/// </summary>
		public async Task RefreshDeviceCache()
		{
			Java.Lang.Reflect.Method localMethod = null;
			try
			{
				// Get Android native method to clear the device cache
				localMethod = gattDevice.Class.GetMethod("refresh");

				logger.Trace("Will clear");

				if (localMethod != null)
				{
					await Task.Run(() => localMethod.Invoke(gattDevice));
					logger.Trace("Cleared cache");
				}
			}
			catch (Exception exception)
			{
				logger.Warn(exception, "Error clearing cache");
			}
		}

		/// <summary>
		/// The returned task completes when the queued action ends: it asks Android to bond, then
		/// waits GNConstants.BondingTimeout unless the token is cancelled by BondedStateUpdated on
		/// reaching Bonded or None, or by Android refusing to start. The result is the live
		/// BondedState at that moment, so a timeout can yield Bonding. Then each characteristic is
		/// asked to reestablish its notification and the action is reported back to the owner.
		/// </summary>
		public Task<BLEBondState> CreateBond()
		{
			var bondState = new TaskCompletionSource<BLEBondState>();

			// A fresh source for each call; BondedStateUpdated cancels whichever one was created
			// last.
			_bondingCancellationTokenSource = new CancellationTokenSource();
			var bondingCancellationToken = _bondingCancellationTokenSource.Token;

			_owner.AddToQueue(this, async () =>
			{
				using (await _bondingLock.LockAsync())
				{
					logger.Trace("Starting bonding {0}", UUID);

					_bondStateHandle.Reset();
					// In case, flaky and transient bluetooth software issues arise on
					// the Android OS, we may need to call create Bond, multiple times to ensure the bond
					// is created. But in our tests calling create bond once is sufficient most of the time
					// so let us call it once. Call Bond multiple times introduces many callbacks to be fired
					// and our Task will deadlock on the third call. Fire create bond once to avoid this.

					if (!device.CreateBond())
					{
						logger.Trace("Bonding error was reported by Android");
						// Cancelling skips the timeout delay, so the caller gets the current state
						// at once.
						_bondingCancellationTokenSource.Cancel();
						_bondStateHandle.Set();
						BondedStateUpdated();
						logger.Trace("Bonding failed State {0} - {1}", State, BondedState);
					}
					else
					{
						logger.Trace("Bonding started State {0} - {1}", State, BondedState);
					}

					try
					{
						await Task.Delay(GNConstants.BondingTimeout, bondingCancellationToken);
					}
					catch (TaskCanceledException tce)
					{
						logger.Trace(tce, "Bonding task cancelled");
					}

					logger.Trace("End bonding {0} {1}", UUID, BondedState);
					bondState.SetResult(BondedState);

					ReestablishNotification();
					_owner.PopAction(this, "CreateBond");
				}
			});

			return bondState.Task;
		}

		/// <summary>
		/// Runs after bonding; with no discovered services it does nothing.
		/// </summary>
		private void ReestablishNotification()
		{
			foreach (var s in _services)
			{
				foreach (var c in s.Value.Characteristics)
				{
					(c as BLEDroidCharacteristics).ReestablishNotificationIfNeeded();
				}
			}
		}

		/// <summary>
		/// Mapped from Android's bond state on every read; any value other than None, Bonded or
		/// Bonding gives Unknown.
		/// </summary>
		public BLEBondState BondedState
		{
			get
			{
				var bondState = device.BondState;

				if (bondState == bt.Bond.None)
				{
					return BLEBondState.None;
				}

				else if (bondState == bt.Bond.Bonded)
				{
					return BLEBondState.Bonded;
				}
				else if (bondState == bt.Bond.Bonding)
				{
					return BLEBondState.Bonding;
				}

				return BLEBondState.Unknown;
			}
		}

		/// <summary>
		/// Raises the bond event only when the mapped state differs from the last one seen.
		/// Reaching Bonded or None ends a pending CreateBond by cancelling its delay; Bonding does
		/// not.
		/// </summary>
		internal void BondedStateUpdated()
		{
			if (_bondedState != BondedState)
			{
				logger.Trace(UUID + " BondedState changed: old state: " + _bondedState + ", new state " + BondedState);
				_bondedState = BondedState;

				OnDeviceBondStateChanged?.Invoke(this);

				if (_bondedState == BLEBondState.Bonded || _bondedState == BLEBondState.None)
				{
					_bondStateHandle.Set();
					_bondingCancellationTokenSource?.Cancel();
				}
			}

		}

		/// <summary>
		/// Discovery runs only while no services are cached, and the count is checked again inside
		/// the lock so callers that waited behind a running discovery reuse its result. The wait
		/// ends on DiscoveryDone, DiscoveryFailed, a disconnect or after 15 s.
		/// </summary>
		public async Task<List<IBLEService>> DiscoverServices(List<Guid> serviceUUIDs)
		{
			if (State == BLEDeviceState.Disconnected)
			{
				throw new BLEDeviceDisconnectedException(this, $"Device is in Disconnected state: {UUID}");
			}

			if (_services.Count == 0)
			{
				logger.Trace("{0} Will do service discovery", UUID);
				using (await _discoverLock.LockAsync())
				{
					if (_services.Count == 0)
					{
						logger.Trace("{0} Does service discovery", UUID);

						discoverSuccess = true;

						_discoverServicesHandle.Reset();
						_owner.DiscoverServices(this);

						try
						{
							await Task.Run(() => _discoverServicesHandle.WaitOne(ServiceDiscoveryWaitTimeout));
						}
						catch (TaskCanceledException)
						{
							logger.Trace(nameof(DiscoverServices) + ": wait was canceled");
						}

						// Still zero after a timeout, after DiscoveryFailed and after a disconnect
						// cleared the map, so all three end here: the link is dropped, a reconnect
						// is started for Auto connections, and the caller gets
						// BLEDeviceDisconnectedException.
						if (Services.Count == 0)
						{
							logger.Trace("{0} Reconnecting because service discovery failed", UUID);

							if (!disconnected)
							{
								await Disconnect();
								if (PreferredConnectionMethod == ConnectionMethod.Auto)
								{
									Connect();
								}
							}

							throw new BLEDeviceDisconnectedException(this, $"Services discovered {Services.Count}, for device {UUID}");
						}

						logger.Trace("{0} Done service discovery {1} {2}", UUID, disconnected, discoverSuccess);
						if (disconnected)
						{
							throw new BLEDeviceDisconnectedException(this, $"device {UUID} is disconnected");
						}

						if (!discoverSuccess)
						{
							throw new BLEDeviceException(this);
						}
					}
				}
			}

			// A null or empty filter returns every service; otherwise found services in the order
			// asked with unknown ones skipped, so asking for A and X where only A exists yields
			// just A.
			if (serviceUUIDs == null || serviceUUIDs.Count == 0)
			{
				return new List<IBLEService>(_services.Values);
			}
			else
			{
				var list = new List<IBLEService>();

				foreach (var uuid in serviceUUIDs)
				{
					if (_services.TryGetValue(uuid, out var bLEService))
					{
						list.Add(bLEService);
					}
				}

				return list;
			}
		}

		public string Name
		{
			get
			{
				return device.Name;
			}
		}

		public Guid UUID
		{
			get
			{
				return BLEDroidDeviceAddressConverter.DeviceToUuid(device);
			}
		}

		/// <summary>
		/// Asks Android for the GATT connection state on each read instead of caching it; no
		/// handle, an adapter that is not Enabled, or any Android state besides Connected or
		/// Connecting all map to Disconnected.
		/// </summary>
		public BLEDeviceState State
		{
			get
			{
				if (gattDevice != null && _owner.State == BLEState.Enabled)
				{
					bt.ProfileState state = _owner._bluetoothManager.GetConnectionState(device, bt.ProfileType.Gatt);
					switch (state)
					{
						case bt.ProfileState.Connected:
							return BLEDeviceState.Connected;
						case bt.ProfileState.Connecting:
							return BLEDeviceState.Connecting;
					}
				}

				return BLEDeviceState.Disconnected;
			}
		}

		public List<IBLEService> Services
		{
			get
			{
				// A new list each time, so callers cannot change the map and a later clear does
				// not empty a list already handed out.
				return new List<IBLEService>(_services.Values);
			}
		}

		public ConnectionMethod PreferredConnectionMethod
		{
			get
			{
				return _preferredConnectionMethod;
			}

			// Changed only by Connect when it creates a new GATT handle.
			private set
			{
				if (_preferredConnectionMethod == value)
				{
					return;
				}

				_preferredConnectionMethod = value;
				logger.Trace("{0} PreferredConnectionMethod Changed to {1}", UUID, _preferredConnectionMethod);
			}
		}

		public bool ReconnectOnDisconnect
		{
			get
			{
				return _reconnectOnDisconnect;
			}

			set
			{
				if (_reconnectOnDisconnect == value)
				{
					return;
				}

				_reconnectOnDisconnect = value;
				logger.Trace("{0} ReconnectOnDisconnect Changed to {1}", UUID, _reconnectOnDisconnect);
			}
		}

		/// <summary>
		/// Acts only when State differs from the last recorded one, unless forced. On Disconnected
		/// it empties the owner's queue for this device, tells each service, drops them and
		/// releases the discovery, bond and MTU waits; an explicit Disconnect then closes any
		/// remaining handle. On Connected it restarts RSSI reads if anyone listens. Every change it
		/// acts on ends by releasing the connect wait and raising OnDeviceStateChanged.
		/// </summary>
		internal async void StateChanged(bool force = false)
		{
			// This MTU reset happens on every call that sees Disconnected, even when nothing
			// changed and force is false.
			if (State == BLEDeviceState.Disconnected)
			{
				_mtuSize = 23;
				_requestedMtu = false;
			}

			if ((_lastState != State) || force)
			{
				_lastState = State;
				if (State == BLEDeviceState.Disconnected)
				{
					_mtuSize = 23;
					_owner.EmptyQueue(this);
					// tell all services that the state has changed
					foreach (var s in _services.Values.Cast<BLEDroidService>())
					{
						s.Disconnected();
					}

					//remove all services
					_services.Clear();
					_discoverServicesHandle.Set();
					_bondStateHandle.Set();
					_mtuSizeHandler.Set();
					if (disconnected)
					{
						if (gattDevice != null)
						{
							var cachedGattDevice = gattDevice;
							gattDevice = null;
							// Close runs in a later continuation, after the field is already null.
							await Task.Yield();
							cachedGattDevice.Close();
						}
					}
					else
					{
						if (_owner.State == BLEState.Enabled)
						{
							using (var handler = new Handler(Looper.MainLooper))
							{
								handler.Post(() =>
								{
									// Queued on the main looper instead of run here; if the device
									// is still down and not explicitly disconnected when it runs,
									// the connect wait is re-armed so a later Connect blocks until
									// the next state change.
									if (!disconnected && State != BLEDeviceState.Connected)
									{
										_manualResetEvent.Reset();
									}
								});
							}
						}
						else
						{
							_manualResetEvent.Set();
						}
					}
				}
				else
				{
					if (State == BLEDeviceState.Connected)
					{
						// Restarts the RSSI loop after a reconnect, since OnRSSI stops scheduling
						// reads while disconnected.
						if (onRSSIReceived != null && onRSSIReceived.GetInvocationList().Length != 0)
						{
							_owner.AddToQueue(this, () =>
							{
								gattDevice?.ReadRemoteRssi();
							}, "ReadRemoteRssi");
						}
					}
					else
					{
						// Connecting also counts as losing the link: services are dropped so they
						// are discovered again once it returns.
						foreach (var s in _services.Values.Cast<BLEDroidService>())
						{
							s.Disconnected();
						}

						//remove all services
						_discoverServicesHandle.Set();
						_bondStateHandle.Set();
						_services.Clear();
					}
				}

				_manualResetEvent.Set();

				OnDeviceStateChanged?.Invoke(this);
			}
		}

		// Add RSSI notification
		private void AddRSSINotificationListener(RSSINotify notify)
		{
			// add new listener to event
			this.onRSSIReceived += notify;

			// check for case where this is the first reader for RSSI
			if (this.onRSSIReceived.GetInvocationList().Length == 1)
			{
				// Only the first subscriber starts a read; later ones join the loop OnRSSI keeps
				// running instead of starting another.
				if (State == BLEDeviceState.Connected)
				{
					_owner.AddToQueue(this, () =>
					{
						gattDevice.ReadRemoteRssi();
					}, "AddRSSINotificationListener");
				}
			}
		}

		// Remove RSSI notification
		private void RemoveRSSINotificationListener(RSSINotify notify)
		{
			// remove listener from event
			this.onRSSIReceived -= notify;
		}

		/// <summary>
		/// Delivers the reading, then, if still connected with listeners, waits one second, checks
		/// both again and queues the next read; the loop of about one read per second stops once
		/// the device disconnects or the last listener leaves.
		/// </summary>
		internal async void OnRSSI(int rssi)
		{
			onRSSIReceived?.Invoke(this, rssi);

			if (State == BLEDeviceState.Connected &&
				onRSSIReceived != null && onRSSIReceived.GetInvocationList().Length != 0)
			{
				await Task.Delay(1000);

				if (State == BLEDeviceState.Connected &&
					onRSSIReceived != null && onRSSIReceived.GetInvocationList().Length != 0)
				{
					_owner.AddToQueue(this, () =>
					{
						gattDevice.ReadRemoteRssi();
					}, "ReadRemoteRSSI- OnRssi");
				}
			}
		}
	}
}
