/*
 * Bridges the Android Bluetooth stack to the platform-neutral IBLEManager. It scans for
 * advertisers, hands out one cached BLEDroidDevice per device key, opens GATT connections and acts
 * as the GattCallback for all of them. Device operations are not sent to the radio directly:
 * BLEDroidDevice and DiscoverServices enqueue actions through AddToQueue, and most GATT callbacks,
 * after moving their work onto the main looper, call PopAction to finish the current action and
 * start the next one. A single retry counter governs re-reads, re-writes and service rediscovery,
 * and when it runs out on a read or write the device is disconnected and reconnected. Initialize
 * must run before scanning, retrieving or creating devices, and it also registers the broadcast
 * receiver for adapter and bond changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Lang.Reflect;
using CyveZo.App.BLE.Droid.Peripheral;
using CyveZo.App.Common.DataStructures;
using CyveZo.App.Common.Logging;

namespace CyveZo.App.BLE.Droid;

/// <summary>
/// Connect passes this instance as the GATT callback, which routes every connection's events into
/// the overrides below, so the fields here are shared by all connected devices.
/// </summary>
internal class BLEDroidManager : BluetoothGattCallback, IBLEManager
{
    private static readonly ILogger logger = LogProvider.LogManager.GetLogger<BLEDroidManager>();

    /// <summary>
    /// Set once by Initialize and never cleared; RetrieveDevices, StartScanning and CreateDevice
    /// throw while it is false.
    /// </summary>
    private bool _initialized = false;

    /// <summary>
    /// Keyed by the GUID that BLEDroidDeviceAddressConverter derives from the device, so each key
    /// maps to one wrapper until ClearCachedDevices; GetCachedBleDroidDevice locks on this
    /// dictionary itself.
    /// </summary>
    private readonly Dictionary<Guid, BLEDroidDevice> _deviceCache = new Dictionary<Guid, BLEDroidDevice>();

    /// <summary>
    /// One advertisement package per device key, updated in place on each scan result and dropped
    /// when scanning stops.
    /// </summary>
    private readonly Dictionary<Guid, BLEAdvertisementPackage> _advertisementScanCache = new Dictionary<Guid, BLEAdvertisementPackage>();

    readonly Context _context;
    internal BluetoothManager _bluetoothManager;
    BluetoothAdapter _bluetoothAdapter;

    /// <summary>
    /// IsScanning is true whenever this is non-null; StopScanning and a Bluetooth state broadcast
    /// other than On both clear it.
    /// </summary>
    FoundScannedDevice _foundScanCallback;

    /// <summary>
    /// Created once in the constructor and reused, so StopScan receives the same callback object
    /// that StartScan registered.
    /// </summary>
    BLEDroidScanCallback _scanBack;

    /// <summary>
    /// Compared against the raw status in OnCharacteristicRead, where it ends the read as failed
    /// without any retry.
    /// </summary>
    private const int GATT_WRONG_STATE = 130;

    /// <summary>
    /// Compared with the value returned by IsLeAudioSupported in IsLeAudioConnectionSupported.
    /// </summary>
    private const int BluetoothStatusFeatureSupported = 10;

    /// <summary>
    /// Per-device FIFO of pending actions; PopAction completes the head of the device's queue,
    /// while _singleQueue decides which action runs next.
    /// </summary>
    private readonly Dictionary<BLEDroidDevice, ListQueue<BLEDroidAction>> _queues = new Dictionary<BLEDroidDevice, ListQueue<BLEDroidAction>>();

    /// <summary>
    /// If a device is disconnected and reconnecting this queue will hold one action to connect.
    /// </summary>
    private readonly ListQueue<BLEDroidAction> _singleQueue = new ListQueue<BLEDroidAction>();
    /// <summary>
    /// Shared by every device and by reads, writes and service discovery alike; a success resets it
    /// to _retryMaxCount (3), and each retried failure decrements it.
    /// </summary>
    private int _retryCount = _retryMaxCount;
    private const bool UseSingleQueue = true;
    private const int _retryMaxCount = 3;
    /// <summary>
    /// Pause between refreshing the GATT cache and issuing the next DiscoverServices call in
    /// OnServicesDiscovered.
    /// </summary>
    private static readonly TimeSpan RefreshGattDbPostDelay = TimeSpan.FromSeconds(3);
    /// <summary>
    /// Holds only the most recently opened L2CAP listening socket; PublishL2CAPChannel replaces it
    /// and UnpublishL2CAPChannel closes it.
    /// </summary>
    private BluetoothServerSocket? _bluetoothServerSocket;
    /// <summary>
    /// Rebuilt on every StartScanning call from the requested service UUIDs.
    /// </summary>
    private List<ScanFilter>? _scanFilters;

    /// <summary>
    /// Only stores the context and creates the scan callback; the Bluetooth system service and
    /// adapter are looked up later, in Initialize.
    /// </summary>
    internal BLEDroidManager(Context context)
    {
        _context = context;
        CreateScanCallback();
    }
    private void CreateScanCallback()
    {
        _scanBack = new BLEDroidScanCallback(this);
    }

    public PlatformOS Platform
    {
        get
        {
            return PlatformOS.Android;
        }
    }

    /// <summary>
    /// The receiver wraps this manager, and its broadcasts arrive in OnReceive; it is registered
    /// from Initialize, and only when an adapter exists.
    /// </summary>
    private void RegisterBroadcastReceivers()
    {
        IntentFilter filter = new IntentFilter();
        filter.AddAction(BluetoothAdapter.ActionStateChanged);
        filter.AddAction(BluetoothAdapter.ActionConnectionStateChanged);
        filter.AddAction(BluetoothDevice.ActionBondStateChanged);

#pragma warning disable CA1416 // 'BluetoothStateListener' is unsupported on: 'android' 31.0 and later
#pragma warning disable CA1422 // 'BluetoothStateListener' is unsupported on: 'android' 33.0 and later
        _context.RegisterReceiver(new BluetoothStateListener(this), filter);
#pragma warning restore CA1416
#pragma warning restore CA1422
    }

    /// <summary>
    /// Because this is async void, the broadcast caller returns at the first await while the device
    /// disconnects continue one after another.
    /// </summary>
    internal async void OnReceive(Context context, Intent intent)
    {
        logger.Trace("Intent from Bluetooth {0}", intent.Action);

        if (BluetoothAdapter.ActionStateChanged.Equals(intent.Action))
        {
            // Any state other than On, NotAuthorized included, drops the scan callback and tears
            // down every cached device before listeners are told.
            if (State != BLEState.On)
            {
                _foundScanCallback = null;
                // Snapshot of the values, so the loop never enumerates the live dictionary across
                // the awaits.
                var cachedDevices = new List<BLEDroidDevice>(_deviceCache.Values);
                foreach (BLEDroidDevice device in cachedDevices)
                {
                    await device.Disconnect();
                }
            }
            // Raised for every adapter state broadcast, on and off alike; GetStateAsync relies on
            // this to complete when State was Unknown.
            OnStateChanged?.Invoke(State);
        }
        else if (BluetoothAdapter.ActionConnectionStateChanged.Equals(intent.Action))
        {
        }
        else if (BluetoothDevice.ActionBondStateChanged.Equals(intent.Action))
        {
            // The bond broadcast carries the affected device as a parcelable extra.
            BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);

            logger.Trace("{0} Changed bonding state to {1}", device.Address, device.BondState);

            using (Handler handler = new Handler(Looper.MainLooper))
            {
                // The wrapper is looked up or created on the main looper, as in the GATT
                // callbacks, and then told about its new bond state.
                handler.Post(() => GetCachedBleDroidDevice(device).BondedStateUpdated());
            }
        }
    }

    /// <summary>
    /// Opens a GATT client connection with this manager as callback, forcing the LE transport
    /// wherever the platform offers a transport parameter.
    /// </summary>
    internal BluetoothGatt Connect(BLEDroidDevice device, bool autoConnect = true)
    {
        if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
        {
            // Platforms before Lollipop have no transport overload, so the plain overload is used.
            return device.device.ConnectGatt(_context, autoConnect, this);
        }
        else if (Build.VERSION.SdkInt < BuildVersionCodes.M)
        {
            // connectGatt with TRANSPORT_LE
            Java.Lang.Class? bluetoothDeviceClass = device.device.Class;
            // From Lollipop up to M the transport overload exists but is not public, so it is
            // found by reflection with the signature (Context, boolean, BluetoothGattCallback,
            // int).
            Method? connectGattMethod = bluetoothDeviceClass!.GetDeclaredMethod(
                "connectGatt",
                Java.Lang.Class.FromType(typeof(Context)),
                Java.Lang.Boolean.Type,
                Java.Lang.Class.FromType(typeof(BluetoothGattCallback)),
                Java.Lang.Integer.Type
            );
            // Reading the static field with a null instance gives the platform's integer for the
            // LE transport, which is passed as the last argument.
            int mTransportLE = bluetoothDeviceClass!.GetDeclaredField("TRANSPORT_LE").GetInt(null);
            return (BluetoothGatt)connectGattMethod!.Invoke(device.device, _context, autoConnect, this, mTransportLE)!;

        }
        else
        {
            // From M onward the public overload takes the transport directly.
            return device.device.ConnectGatt(_context, autoConnect, this, Android.Bluetooth.BluetoothTransports.Le);
        }
    }

    /// <summary>
    /// Queues discovery instead of running it, so it waits behind other pending GATT operations;
    /// OnServicesDiscovered pops the action once the stack reports a result.
    /// </summary>
    internal void DiscoverServices(BLEDroidDevice device)
    {
        AddToQueue(device, () =>
        {
            if (device.State == BLEDeviceState.Connected)
            {
                logger.Trace("Start discover services");
                device.gattDevice.DiscoverServices();
            }
            else
            {
                // If the device dropped while the action waited in the queue, discovery is
                // reported as failed instead of being sent to the stack.
                logger.Trace("Discover services failed, since we are not connected");
                device.DiscoveryFailed();
            }
        },
         "DiscoverServices"
               );
    }

    #region IBLEManager

    public event BLEStateChanged OnStateChanged;

    /// <summary>
    /// Lists the devices the system knows in any GATT profile state, optionally narrowed to those
    /// exposing one of serviceUUIDs; a null or empty list returns them all, each as its cached
    /// wrapper.
    /// </summary>
    public Task<List<IBLEDevice>> RetrieveDevices(List<Guid> serviceUUIDs)
    {
        if (_initialized == false)
        {
            throw new InvalidOperationException(
                    $"'{GetType().Name}' has not been initialized. " +
                    $"Please call {GetType().Name}.{nameof(Initialize)}() first.");
        }

        var retrievedDevices = new List<IBLEDevice>();

        // Passing all four profile states asks for every device known to the GATT profile, not
        // only the connected ones.
        ICollection<BluetoothDevice> devices = _bluetoothManager.GetDevicesMatchingConnectionStates(
            ProfileType.Gatt,
            new[] { (int)ProfileState.Disconnected, (int)ProfileState.Connecting, (int)ProfileState.Connected, (int)ProfileState.Disconnecting });

        foreach (BluetoothDevice device in devices)
        {
            var bleDroidDevice = GetCachedBleDroidDevice(device);
            if (serviceUUIDs != null && serviceUUIDs.Count > 0)
            {
                var uuids = device.GetUuids();
                if (uuids != null)
                {
                    // ParcelUuid strings are parsed back into Guid so that they compare with the
                    // requested list by value.
                    if (uuids.Any(pu => serviceUUIDs.Contains(Guid.Parse(pu.Uuid.ToString()))))
                    {
                        retrievedDevices.Add(bleDroidDevice);
                    }
                }
                else
                {
                    //Not possible to check service uuid on paired device, because uuid is not cached.
                    //If device has ConnectionState Connected it is likely that it has been paired through 
                    //the app earlier and therefore also it is likely that it supports the service we are looking for
                    if (IsGNMacOUI(device.Address))
                    {
                        retrievedDevices.Add(bleDroidDevice);
                    }
                }
            }
            else
            {
                retrievedDevices.Add(bleDroidDevice);
            }
        }

        return Task.FromResult(retrievedDevices);
    }

    /// <summary>
    /// Case-insensitive substring match of the address against GNConstants.GNBluetoothMacOUI, so an
    /// address in lower case still matches a constant in upper case.
    /// </summary>
    private bool IsGNMacOUI(string bluetoothDeviceMacAddress)
    {
        return bluetoothDeviceMacAddress.ToUpperInvariant().Contains(GNConstants.GNBluetoothMacOUI.ToUpperInvariant());
    }

    /// <summary>
    /// Idempotent: the flag is set before the lookups, so even when Bluetooth is unavailable later
    /// calls return at once and register nothing.
    /// </summary>
    public void Initialize()
    {
        if (_initialized == true)
        {
            return;
        }

        _initialized = true;

        // The as cast yields null instead of throwing when the service is missing, and the branch
        // below then only logs.
        _bluetoothManager = _context.GetSystemService(Context.BluetoothService) as BluetoothManager;
        if (_bluetoothManager != null)
        {
            _bluetoothAdapter = _bluetoothManager.Adapter;
            if (_bluetoothAdapter != null)
            {
                RegisterBroadcastReceivers();
            }
            else
            {
                logger.Error("Bluetooth adapter is not available on this device");
            }
        }
        else
        {
            logger.Error("Bluetooth is not available on this device");
        }
    }

    /// <summary>
    /// Drops only the wrappers; per-device queues and advertisement packages stay, and later
    /// lookups create fresh wrapper instances.
    /// </summary>
    public void ClearCachedDevices()
    {
        _deviceCache.Clear();
    }

    /// <summary>
    /// Replaces any running scan with one filtered by service UUIDs, whose results reach callback
    /// through OnLeScan.
    /// </summary>
    public void StartScanning(FoundScannedDevice callback, List<Guid> serviceUUIDs)
    {
        if (_initialized == false)
        {
            throw new InvalidOperationException(
                    $"'{GetType().Name}' has not been initialized. " +
                    $"Please call {GetType().Name}.{nameof(Initialize)}() first.");
        }

        if (_bluetoothAdapter != null)
        {
            // Stopping first also clears the advertisement cache, so a new scan never reuses
            // packages from the previous one.
            if (_foundScanCallback != null)
            {
                StopScanning();
            }

            _foundScanCallback = callback;

            // A null callback, or a missing LE scanner, leaves the earlier scan stopped and starts
            // nothing.
            if (_foundScanCallback != null && _bluetoothAdapter.BluetoothLeScanner != null)
            {
                _scanFilters = new List<ScanFilter>();
                foreach (Guid suuid in serviceUUIDs)
                {
                    // Each UUID becomes one filter on service data keyed by that UUID; an empty
                    // UUID list gives an empty filter list.
                    ScanFilter scanFilter = new ScanFilter.Builder()
                                          .SetServiceData(Android.OS.ParcelUuid.FromString(suuid.ToString()), null)
                                          .Build();

                    _scanFilters.Add(scanFilter);
                }

                // With legacy-only mode off, extended advertisements are reported too, and
                // OnLeScan records which kind each result was.
                ScanSettings scanSettings =
                    new ScanSettings
                    .Builder()?
                    .SetLegacy(false)?
                    .Build();

                _bluetoothAdapter.BluetoothLeScanner.StartScan(_scanFilters, scanSettings, _scanBack);
            }
        }
    }

    /// <summary>
    /// The null-conditional calls skip the scanner when there is no adapter or LE scanner, but the
    /// callback and the cache are reset either way.
    /// </summary>
    public void StopScanning()
    {
        _bluetoothAdapter?.BluetoothLeScanner?.StopScan(_scanBack);
        _foundScanCallback = null;
        _advertisementScanCache.Clear();
    }

    /// <summary>
    /// Called from the scan callback for each result; the same package object per device is mutated
    /// and passed on, so a consumer holding it sees later advertisements overwrite it.
    /// </summary>
    public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord, int advertisementFlags, bool isLegacy, bool isConnectable)
    {
        try
        {
            var bleDroidDevice = GetCachedBleDroidDevice(device);
            var advertisementPackage = GetAdvertisementPackageForDevice(bleDroidDevice.UUID);

            var packageType = isLegacy ? PackageType.Legacy : PackageType.Extended;
            advertisementPackage.SetAdvertisementPackage(scanRecord, packageType);
            advertisementPackage.AdvertisementFlags = new BLEAdvertisementFlags(advertisementFlags)
            {
                IsConnectable = isConnectable
            };

            _foundScanCallback?.Invoke(bleDroidDevice, advertisementPackage, rssi);
        }
        catch (Exception e)
        {
            // The hex dump of the raw record is built only if the error is actually written to the
            // log.
            logger.Error(e, "Error parsing ADV {0}", new LogArgumentDeferred(() => BitConverter.ToString(scanRecord)));
        }
    }

    /// <summary>
    /// Creates the cached package for a device key on first use and returns the existing one
    /// afterwards.
    /// </summary>
    private BLEAdvertisementPackage GetAdvertisementPackageForDevice(Guid deviceUUID)
    {
        if (!_advertisementScanCache.TryGetValue(deviceUUID, out var advertisementPackage))
        {
            advertisementPackage = new BLEAdvertisementPackage();
            _advertisementScanCache.Add(deviceUUID, advertisementPackage);
        }

        return advertisementPackage;
    }

    public bool IsScanning => _foundScanCallback != null;

    /// <summary>
    /// The checks run in order: a missing adapter gives Unknown, missing runtime grants give
    /// NotAuthorized even when the radio is on, and only then is the adapter's own state read.
    /// </summary>
    public BLEState State
    {
        get
        {
            if (_bluetoothAdapter == null)
            {
                return BLEState.Unknown;
            }

            // If the app targets Android 12 (API level 31) or higher, it must request the new,
            // granular Bluetooth permissions BLUETOOTH_SCAN and BLUETOOTH_CONNECT [https://developer.android.com/develop/connectivity/bluetooth/bt-permissions]
            if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.S))
            {
                // Check for the required new Bluetooth permissions
                var requiredPermissions = new[] { Android.Manifest.Permission.BluetoothConnect, Android.Manifest.Permission.BluetoothScan };

                if (requiredPermissions.Any(p => _context.CheckSelfPermission(p) != Android.Content.PM.Permission.Granted))
                {
                    return BLEState.NotAuthorized;
                }
            }

            return (_bluetoothAdapter.State == Android.Bluetooth.State.On) ? BLEState.On : BLEState.Off;
        }
    }

    /// <summary>
    /// Completes once, with the first of: the current state when it is not Unknown, the next
    /// OnStateChanged value, or Unknown on cancellation. With an adapter present State is never
    /// Unknown, so the task completes at once.
    /// </summary>
    public Task<BLEState> GetStateAsync(CancellationToken cancellationToken)
    {
        var taskCompletionSource = new TaskCompletionSource<BLEState>();

        cancellationToken.Register(() =>
        {
            ReplyRecieved(BLEState.Unknown);
        });

        OnStateChanged += ReplyRecieved;

        if (State != BLEState.Unknown)
        {
            ReplyRecieved(State);
        }

        return taskCompletionSource.Task;

        // Unsubscribes itself and uses TrySetResult, so whichever trigger comes later is ignored.
        void ReplyRecieved(BLEState state)
        {
            OnStateChanged -= ReplyRecieved;
            taskCompletionSource.TrySetResult(state);
        }
    }

    /// <summary>
    /// Converts the GUID back to a hardware address and returns the cached wrapper, so repeated
    /// calls with the same uuid give the same instance.
    /// </summary>
    public IBLEDevice CreateDevice(Guid uuid)
    {
        if (_initialized == false)
        {
            throw new InvalidOperationException(
                    $"'{GetType().Name}' has not been initialized. " +
                    $"Please call {GetType().Name}.{nameof(Initialize)}() first.");
        }
        var bluetoothDevice = _bluetoothAdapter.GetRemoteDevice(BLEDroidDeviceAddressConverter.GuidToAddress(uuid));
        return GetCachedBleDroidDevice(bluetoothDevice);
    }

    /// <summary>
    /// Get-or-add under a lock, because lookups come both from binder-thread callbacks and from
    /// work posted to the main looper.
    /// </summary>
    private BLEDroidDevice GetCachedBleDroidDevice(BluetoothDevice device)
    {
        lock (_deviceCache)
        {
            var newDeviceGuid = BLEDroidDeviceAddressConverter.DeviceToUuid(device);
            if (!_deviceCache.ContainsKey(newDeviceGuid))
            {
                _deviceCache.Add(newDeviceGuid, new BLEDroidDevice(this, device));
            }

            return _deviceCache[newDeviceGuid];
        }
    }

    /// <summary>
    /// Maps Build fields one to one; the radio firmware string is reported as Version.
    /// </summary>
    public Task<BLEHostInformation> GetHostInformation()
    {
        return Task.FromResult(new BLEHostInformation()
        {
            HostName = Build.Model,
            OSVersion = Build.VERSION.Release,
            OSSDKVersion = Build.VERSION.Sdk,
            OSBuild = Build.VERSION.Codename,
            Version = Build.RadioVersion,
        });
    }

    /// <summary>
    /// Appends the action to the device's queue and to the shared queue, then starts the shared
    /// head if it has not started yet. Example: with an empty queue, adding A starts A; adding B
    /// while A runs leaves B waiting until PopAction.
    /// </summary>
    internal void AddToQueue(BLEDroidDevice device, Action action, string actionName = "Unknown")
    {
        lock (_queues)
        {
            logger.Trace("AddToQueue-------------------->");
            var qAction = new BLEDroidAction(device, action, actionName);

            if (!_queues.TryGetValue(device, out var value))
            {
                value = new ListQueue<BLEDroidAction>();
                _queues.Add(device, value);
            }
            value.Enqueue(qAction);

            _singleQueue.Enqueue(qAction);

            logger.Trace("AddToQueue - Items in queue {0}", _singleQueue.Count);
            try
            {
                if (_singleQueue.Count == 1 || _singleQueue.Peek().IsStarted == false)
                {
                    _singleQueue.Peek().Start();
                    logger.Trace("AddToQueue - started item {0}", _singleQueue.Peek().ToString());
                }
                else if (_singleQueue.Count > 0)
                {
                    logger.Trace("AddToQueue - already running: {0}", _singleQueue.Peek().ToString());
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                logger.Error("AddToQueue exception {0}", e.Message);
            }

            logger.Trace("<--------------- AddToQueue");
        }
    }

    /// <summary>
    /// Called from GATT callbacks when the running action is finished. It completes the device's
    /// head, drops the shared head and starts the next shared action, which may belong to another
    /// device.
    /// </summary>
    internal void PopAction(BLEDroidDevice device, string callingmethod)
    {
        lock (_queues)
        {
            logger.Trace("PopAction--------------------> {0}", callingmethod);

            // A missing device queue is created, so the lookup always yields a queue to dequeue
            // from.
            if (!_queues.TryGetValue(device, out var value))
            {
                value = new ListQueue<BLEDroidAction>();
                _queues.Add(device, value);
            }
            BLEDroidAction lastAction = value.Dequeue();
            lastAction?.Completed();
            logger.Trace("Finished action {0}", lastAction);

            _singleQueue.Dequeue();

            logger.Trace("Finished action - Items in queue {0}", _singleQueue.Count);

            if (_singleQueue.Count > 0)
            {
                _singleQueue.Peek().Start();
                logger.Trace("Started: {0}", _singleQueue.Peek().ToString());
            }

            logger.Trace("<---------------PopAction");
        }
    }

    /// <summary>
    /// Removes every pending or running action of a device from the shared queue and forgets the
    /// device's own queue. If this exposes an unstarted head, that head is started so other devices
    /// keep progressing.
    /// </summary>
    internal void EmptyQueue(BLEDroidDevice device)
    {
        lock (_queues)
        {
            logger.Trace("Will empty queue for {0}", device.UUID);

            var actionsInQueue = _singleQueue.Where(e => e.device == device);

            // actionsInQueue is a deferred query, so the count is taken here, before RemoveAll;
            // three queued actions for the device log 3.
            logger.Trace("Got {0} on from queue", actionsInQueue.Count());

            _singleQueue.RemoveAll(e => e.device == device);

            if (_singleQueue.Count > 0)
            {
                var topOfQueue = _singleQueue.Peek();
                logger.Trace("Top of queue is {0} == started", topOfQueue.IsStarted);

                if (!topOfQueue.IsStarted)
                {
                    topOfQueue.Start();
                }
            }

            _queues.Remove(device);
        }
    }

    /// <summary>
    /// Resolves the stack's characteristic to this device's wrapper by service UUID, then by
    /// characteristic UUID; returns null when either is unknown or the wrapper is of another type.
    /// </summary>
    private BLEDroidCharacteristics FindCharacteristics(BLEDroidDevice device, BluetoothGattCharacteristic characteristic)
    {
        Guid serviceUUID = Guid.Parse(characteristic.Service.Uuid.ToString());
        Guid chUUID = Guid.Parse(characteristic.Uuid.ToString());

        var characteristicToFind = device.Services.Find(
                 e => e.UUID.Equals(serviceUUID))?
                 .Characteristics.Find((e) => e.UUID.Equals(chUUID));

        return characteristicToFind as BLEDroidCharacteristics;
    }

    /// <summary>
    /// Notifications are not queued actions, so nothing is popped; the value is copied on the
    /// callback thread and applied to the wrapper on the main looper.
    /// </summary>
    public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
    {
        var data = (byte[])characteristic.GetValue().Clone();
        logger.Trace("{0} OnCharacteristicChanged {1} {2}", gatt.Device.Address, characteristic.Uuid, new LogArgumentDeferred(() => BitConverter.ToString(data)));

        using (Handler handler = new Handler(Looper.MainLooper))
        {
            handler.Post(() =>
            {
                var ch = FindCharacteristics(GetCachedBleDroidDevice(gatt.Device), characteristic);

                if (ch != null)
                {
                    ch.Data = data;
                }
            });
        }
    }

    private void ResetRetryCount()
    {
        _retryCount = _retryMaxCount;
    }

    /// <summary>
    /// Outcomes for a queued read: a disconnected device with an error fails without popping;
    /// status 130 fails at once; success resets retries and delivers the bytes; other errors
    /// re-read while retries remain, after which the read fails and the device is disconnected and
    /// reconnected.
    /// </summary>
    public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
    {
        // A null value becomes an empty array, so logging and ReadCompleted always get a byte
        // array.
        var data = characteristic.GetValue() != null ? (byte[])characteristic.GetValue()?.Clone() : new byte[0];
        logger.Trace("{0} OnCharacteristicRead  {1} {2} {3}", gatt.Device.Address, characteristic.Uuid, status, new LogArgumentDeferred(() => BitConverter.ToString(data)));

        var device = GetCachedBleDroidDevice(gatt.Device);
        var bleDroidCharacteristics = FindCharacteristics(device, characteristic);
        if (device.State == BLEDeviceState.Disconnected && status != GattStatus.Success)
        {
            using (Handler handler = new Handler(Looper.MainLooper))
            {
                handler.Post(() => bleDroidCharacteristics?.ReadFailed());
                return;
            }
        }
        using (Handler handler = new Handler(Looper.MainLooper))
        {
            handler.Post(async () =>
            {
                if (bleDroidCharacteristics != null)
                {
                    //when we start writing bytes before doing anything else we will get the GATT 130. This only seem to happen if we do not have the device bonded 
                    if ((int)status == GATT_WRONG_STATE)
                    {
                        bleDroidCharacteristics.ReadFailed();
                    }
                    else if (status == GattStatus.Success)
                    {
                        ResetRetryCount();
                        bleDroidCharacteristics.ReadCompleted(data);
                    }
                    else if (_retryCount > 0)
                    {
                        // Starting from 3, three failures in a row re-read with the counter at 2,
                        // 1 and 0, and a fourth failure takes the else branch.
                        _retryCount--;
                        // Returning keeps the action at the head of the queue, so the re-read's
                        // callback pops it; if the stack refuses the re-read, the action is popped
                        // with no result delivered.
                        if (gatt.ReadCharacteristic(characteristic))
                        {
                            return;
                        }
                    }
                    else
                    {
                        bleDroidCharacteristics.ReadFailed();
                        await device.Disconnect();
                        // The connect task is started but not awaited, so PopAction below runs
                        // without waiting for the reconnect.
                        _ = device.Connect(-1, device.PreferredConnectionMethod == BLEDroidDevice.ConnectionMethod.Auto);
                    }
                }

                // Reached for every posted outcome except an accepted re-read, including when no
                // wrapper characteristic was found.
                PopAction(device, "OnCharacteristicRead");
            });
        }
    }

    /// <summary>
    /// Follows the same outcome rules as OnCharacteristicRead, except that status 130 gets no
    /// special case.
    /// </summary>
    public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
    {
        var characteristicBytes = characteristic.GetValue() != null ? (byte[])characteristic.GetValue()?.Clone() : new byte[0];
        logger.Trace("{0} OnCharacteristicWrite  {1} {2} {3}", gatt.Device.Address, characteristic.Uuid, status, new LogArgumentDeferred(() => BitConverter.ToString(characteristicBytes)));

        var device = GetCachedBleDroidDevice(gatt.Device);
        var bleDroidCharacteristics = FindCharacteristics(device, characteristic);
        if (device.State == BLEDeviceState.Disconnected && status != GattStatus.Success)
        {
            using (Handler handler = new Handler(Looper.MainLooper))
            {
                handler.Post(() => bleDroidCharacteristics?.WriteFailed());
                return;
            }
        }
        using (Handler handler = new Handler(Looper.MainLooper))
        {
            handler.Post(async () =>
            {
                if (bleDroidCharacteristics != null)
                {
                    logger.Trace("{0} Write {1} with {2}", gatt.Device.Address, characteristic.Uuid, status);

                    if (status != GattStatus.Success)
                    {
                        if (_retryCount > 0)
                        {
                            _retryCount--;
                            // As with reads, returning leaves the write action running, so the
                            // retried write's own callback pops it.
                            if (gatt.WriteCharacteristic(characteristic))
                            {
                                return;
                            }
                        }
                        else
                        {
                            bleDroidCharacteristics.WriteFailed();
                            await device.Disconnect();
                            _ = device.Connect(-1, device.PreferredConnectionMethod == BLEDroidDevice.ConnectionMethod.Auto);
                        }

                    }
                    else
                    {
                        ResetRetryCount();
                        bleDroidCharacteristics.WriteCompleted();
                    }
                }

                PopAction(device, "OnCharacteristicWrite");
            });
        }
    }

    /// <summary>
    /// Every transition updates the wrapper. A disconnect also releases the wrapper and, for a
    /// device that asks for reconnection and is still bonded, reconnects after two seconds.
    /// </summary>
    public override void OnConnectionStateChange(BluetoothGatt? gatt, [GeneratedEnum] GattStatus status, [GeneratedEnum] Android.Bluetooth.ProfileState newState)
    {
        logger.Trace("{0} OnConnectionStateChange GattStatus: {1}, New ProfileState: {2}", gatt.Device?.Address, status, newState);

        using (Handler handler = new Handler(Looper.MainLooper))
        {
            handler.Post(async () =>
            {
                var device = GetCachedBleDroidDevice(gatt.Device);
                device.StateChanged();

                if (newState != Android.Bluetooth.ProfileState.Disconnected)
                {
                    return;
                }

                await device.Disconnect();
                logger.Trace("{0} Gatt error: {1}, Attempt reconnect: {2}", gatt.Device?.Address, status, device.ReconnectOnDisconnect);
                //Do not reconnect if not bonded - and do not reconnect if bonding is lost
                if (device.ReconnectOnDisconnect && device.BondedState == BLEBondState.Bonded)
                {
                    await Task.Delay(2000);

                    // RequestNotSupported forces the second Connect argument to false, whatever
                    // the preferred connection method is.
                    if (status == GattStatus.RequestNotSupported)
                    {
                        await device.Connect(-1, false);
                        return;
                    }

                    await device.Connect(-1, device.PreferredConnectionMethod == BLEDroidDevice.ConnectionMethod.Auto);
                }
            });
        }

    }

    /// <summary>
    /// Descriptor reads pop their action whatever the status, so a failed read is not retried.
    /// </summary>
    public override void OnDescriptorRead(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
    {
        logger.Trace("{0} OnDescriptorRead {1}", gatt.Device.Address, status);

        using (Handler handler = new Handler(Looper.MainLooper))
        {

            handler.Post(() =>
            {
                PopAction(GetCachedBleDroidDevice(gatt.Device), "OnDescriptorRead");
            });
        }
    }

    /// <summary>
    /// Descriptor writes likewise pop their action regardless of status.
    /// </summary>
    public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
    {
        logger.Trace("{0} OnDescriptorWrite {1}", gatt.Device.Address, status);

        using (Handler handler = new Handler(Looper.MainLooper))
        {

            handler.Post(() =>
            {
                PopAction(GetCachedBleDroidDevice(gatt.Device), "OnDescriptorWrite");
            });
        }
    }

    /// <summary>
    /// The MTU action is popped only when OnMTUResponse reports that this response completes it.
    /// </summary>
    public override void OnMtuChanged(BluetoothGatt gatt, int mtu, GattStatus status)
    {
        logger.Trace("{0} OnMtuChanged {1} {2}", gatt.Device.Address, mtu, status);

        using (Handler handler = new Handler(Looper.MainLooper))
        {

            handler.Post(() =>
            {
                var device = GetCachedBleDroidDevice(gatt.Device);

                var canPopWriteAction = device.OnMTUResponse(mtu);
                if (canPopWriteAction)
                {
                    PopAction(device, "OnMtuChanged");
                }
            });
        }
    }

    /// <summary>
    /// The RSSI value is delivered and the action popped regardless of status.
    /// </summary>
    public override void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status)
    {
        logger.Trace("{0} OnReadRemoteRssi {1} {2}", gatt.Device.Address, rssi, status);

        var device = GetCachedBleDroidDevice(gatt.Device);
        using (Handler handler = new Handler(Looper.MainLooper))
        {

            handler.Post(() =>
            {
                device.OnRSSI(rssi);
                PopAction(device, "OnReadRemoteRssi");

            });
        }
    }

    /// <summary>
    /// Only logs; no queued action is popped here.
    /// </summary>
    public override void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status)
    {
        logger.Trace("{0} OnReliableWriteCompleted {1}", gatt.Device.Address, status);
    }

    /// <summary>
    /// Counts as success only with a success status and at least one service; failures refresh the
    /// device's GATT cache and rediscover while the shared counter allows.
    /// </summary>
    public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
    {
        logger.Trace("{0} OnServicesDiscovered {1}", gatt.Device.Address, status);

        var device = GetCachedBleDroidDevice(gatt.Device);
        using (Handler handler = new Handler(Looper.MainLooper))
        {
            handler.Post(async () =>
            {
                // Decremented before the check, so starting from 3 a first failure leaves 2 and
                // retries, a second leaves 1 and retries, and a third reaches 0 and fails
                // discovery.
                _retryCount--;

                if (status == GattStatus.Success && gatt.Services?.Count > 0)
                {
                    try
                    {
                        ResetRetryCount();
                        device.DiscoveryDone();
                        PopAction(device, "OnServicesDiscovered");
                    }
                    catch (Exception ex)
                    {
                        // If DiscoveryDone throws, PopAction is skipped, the counter is zeroed and
                        // discovery is reported as failed.
                        logger.Error(ex, "Exception caught in OnServicesDiscovered");
                        _retryCount = 0;
                        device.DiscoveryFailed();
                    }
                }
                else if (_retryCount > 0)
                {
                    logger.Error($"Retrying GATT ServiceDiscovery. Refreshing GATT database");
                    await device.RefreshDeviceCache();
                    await Task.Delay(RefreshGattDbPostDelay);
                    logger.Trace("Attempt new ServiceDiscovery");
                    // The retried discovery reports back through this same callback, which is why
                    // no action is popped on this path.
                    gatt.DiscoverServices();
                }
                else
                {
                    device.DiscoveryFailed();
                }
            });
        }
    }

    /// <summary>
    /// Requires API 33 or later and the adapter returning the value held in
    /// BluetoothStatusFeatureSupported.
    /// </summary>
    public bool IsLeAudioConnectionSupported()
    {
        return (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu) && (_bluetoothAdapter.IsLeAudioSupported() == BluetoothStatusFeatureSupported);
    }

    /// <inheritdoc/>
    public Task<int> PublishL2CAPChannel(bool encryptionRequired)
    {
        // The listening socket is opened and its accept started before the PSM assigned by the
        // system is returned.
        OpenL2CapServerSocket();
        WaitForL2CapConnection();
        return Task.FromResult(_bluetoothServerSocket.Psm);
    }

    private void WaitForL2CapConnection()
    {
        // Each publish arms one accept; the continuation runs when a client connects or the accept
        // ends.
        _bluetoothServerSocket.AcceptAsync().ContinueWith(NotifyL2CapConnectionAccepted);
    }

    private void NotifyL2CapConnectionAccepted(Task<BluetoothSocket> task)
    {
        // task.Result rethrows, wrapped in AggregateException, if the accept faulted or was
        // cancelled.
        BLEDroidL2CapChannel channel = new BLEDroidL2CapChannel(_bluetoothServerSocket.Psm, task.Result);
        AcceptedL2CAPChannel?.Invoke(this, new L2CAPChannelAcceptedArgs(channel));
    }

    private void OpenL2CapServerSocket()
    {
#pragma warning disable CA1416
        // ListenUsingL2capChannel opens an LE connection-oriented channel whose PSM is assigned by
        // the system and read back from the socket.
        _bluetoothServerSocket = _bluetoothAdapter?.ListenUsingL2capChannel();
#pragma warning restore CA1416
    }

    /// <inheritdoc/>
    public async Task UnpublishL2CAPChannel(int psm)
    {
        // Closes the socket opened by the most recent publish.
        _bluetoothServerSocket.Close();
    }

    /// <inheritdoc/>
    public event EventHandler<L2CAPChannelAcceptedArgs> AcceptedL2CAPChannel;

    /// <inheritdoc/>
    public Task PublishService(BLEService service)
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc/>
    public Task UnpublishService(BLEService service)
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc/>
    public Task StartAdvertising()
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc/>
    public Task StopAdvertising()
    {
        throw new NotImplementedException();
    }
    #endregion
}
