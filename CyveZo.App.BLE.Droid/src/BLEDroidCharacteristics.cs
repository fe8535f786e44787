/*
 * Wraps one Android GATT characteristic behind IBLECharacteristics and turns the callback-driven
 * reads and writes into awaitable calls. Read and Write reset a per-operation signal, pass the
 * request to the owning device, and then block a thread-pool thread until the device reports back
 * through ReadCompleted/ReadFailed or WriteCompleted/WriteFailed, or until Disconnected releases
 * every waiter. The _ready flag is shared by all these paths and is checked both before and after
 * each wait. Subscribing to OnCharacteristicChanged registers the characteristic with the device
 * for updates, and every assignment to Data raises that event.
 */
using Android.Bluetooth;
using CyveZo.App.Common.Logging;
using System.Runtime.CompilerServices;

namespace CyveZo.App.BLE.Droid;

internal class BLEDroidCharacteristics : IBLECharacteristics
{
    protected static readonly ILogger Logger = LogProvider.LogManager.GetLogger<BLEDroidCharacteristics>();

    private readonly BLEDroidDevice _owner;
    private readonly BLEDroidService _service;
    internal readonly BluetoothGattCharacteristic characteristic;
    private readonly List<BLEDroidDescriptor> _descriptors = [];
    private readonly TimeSpan _writeTimeout = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Each handle pairs a signal with a Success flag. The completion methods set Success before
    /// setting the signal, so a waiter that wakes reads the result of the finished operation.
    /// </summary>
    private readonly OutstandingWait _writeHandle = new();
    private readonly OutstandingWait _readHandle = new();

    private bool _ready;
    internal byte[]? value;
    public BLEDroidCharacteristics(BLEDroidDevice owner, BLEDroidService service, BluetoothGattCharacteristic characteristic)
    {
        _owner = owner;
        _service = service;
        this.characteristic = characteristic;
        _ready = true;

        if (characteristic.GetValue() != null && characteristic.GetValue()!.Length > 0)
        {
            value = characteristic.GetValue();
        }
        else
        {
            value = new byte[0];
        }

        foreach (var descriptor in characteristic.Descriptors!)
        {
            _descriptors.Add(new BLEDroidDescriptor(this, descriptor));
        }
    }

    private event CharacteristicChanged? onCharacteristicChanged;

    public event CharacteristicChanged? OnCharacteristicChanged
    {
        // The owner is registered only when the subscriber count goes from zero to one. Adding a
        // second subscriber does not register it again.
        add
        {
            onCharacteristicChanged += value;
            if (onCharacteristicChanged!.GetInvocationList().Length == 1)
            {
                _owner.RegisterForUpdates(this);
            }
        }
        remove
        {
            onCharacteristicChanged -= value;
            // Removing the last delegate leaves the field null, so the null test is what actually
            // triggers unregistering.
            if (onCharacteristicChanged == null || onCharacteristicChanged.GetInvocationList().Length == 0)
            {
                _owner.UnregisterForUpdates(this);
            }
        }
    }

    /// <summary>
    /// Registers with the owner again only when subscribers are still attached. After Disconnected
    /// has cleared the event, this does nothing.
    /// </summary>
    public void ReestablishNotificationIfNeeded()
    {
        if (onCharacteristicChanged is { } invocationList && invocationList.GetInvocationList().Length > 0)
        {
            _owner.RegisterForUpdates(this);
        }
    }

    public async Task<BLEStatusCode> Write(DataToWrite dataSource, bool reliable = false)
    {
        if (_ready == false)
        {
            throw new BLEDeviceDisconnectedException(_owner);
        }

        // The signal is reset before the request is sent. A signal left over from an earlier
        // operation therefore cannot satisfy this wait, and a completion that arrives quickly is
        // not lost.
        _writeHandle.Handle.Reset();
        _owner.RequestWrite(this, dataSource, reliable);

        // The wait is limited to five seconds. On timeout, the exception thrown inside Task.Run is
        // rethrown by the await.
        await Task.Run(delegate
        {
            if (_writeHandle.Handle.WaitOne(_writeTimeout))
            {
                return;
            }

            Logger.Error("Characteristic write timeout ({0} ms) on UUID {1}", _writeTimeout.TotalMilliseconds, UUID);
            throw new BLEDeviceException(_owner);
        });
        // This check runs before the Success check, so a disconnect during the wait produces the
        // disconnected exception rather than the generic device exception.
        if (_ready == false)
        {
            throw new BLEDeviceDisconnectedException(_owner);
        }

        if (!_writeHandle.Success)
        {
            throw new BLEDeviceException(_owner);
        }

        return BLEStatusCode.OK;
    }

    /// <summary>
    /// Follows the same reset, request, wait and check sequence as the DataToWrite overload. The
    /// only difference is that the timeout log includes the bytes as hex, and that string is built
    /// only if the log is actually written.
    /// </summary>
    public async Task<BLEStatusCode> Write(byte[] data, bool reliable = false)
    {
        if (_ready == false)
        {
            throw new BLEDeviceDisconnectedException(_owner);
        }

        _writeHandle.Handle.Reset();
        _owner.RequestWrite(this, data, reliable);

        await Task.Run(delegate
        {
            if (_writeHandle.Handle.WaitOne(_writeTimeout))
            {
                return;
            }
            Logger.Error("Characteristic write timeout ({0} ms) on UUID {1} with value {2}", _writeTimeout.TotalMilliseconds, UUID, new LogArgumentDeferred(() => BitConverter.ToString(data)));
            throw new BLEDeviceException(_owner);
        });
        if (_ready == false)
        {
            throw new BLEDeviceDisconnectedException(_owner);
        }

        if (!_writeHandle.Success)
        {
            throw new BLEDeviceException(_owner);
        }

        return BLEStatusCode.OK;
    }

    /// <returns>Whether Reading of Characteristic succeeded or not</returns>
    /// <exception cref="BLEDeviceDisconnectedException"></exception>
    /// <exception cref="BLEDeviceException"></exception>
    public async Task<BLEStatusCode> Read()
    {
        if (_ready == false)
        {
            throw new BLEDeviceDisconnectedException(_owner);
        }

        _readHandle.Handle.Reset();
        _owner.RequestRead(this);

        await Task.Run(delegate
        {
            // There is no timeout here. The wait ends only when ReadCompleted, ReadFailed or
            // Disconnected sets the handle.
            _readHandle.Handle.WaitOne();
        });
        if (_ready == false)
        {
            throw new BLEDeviceDisconnectedException(_owner);
        }

        if (!_readHandle.Success)
        {
            throw new BLEDeviceException(_owner);
        }

        return BLEStatusCode.OK;
    }

    internal void ReadFailed()
    {
        // A failure clears _ready only if the owner is no longer Connected. A failed operation on
        // a live link leaves later calls allowed.
        _ready = _ready && _owner.State == BLEDeviceState.Connected;
        _readHandle.Success = false;
        _readHandle.Handle.Set();
    }

    /// <summary>
    /// Null or empty data is stored as an empty array. Assigning through Data raises
    /// OnCharacteristicChanged before the waiting Read is released.
    /// </summary>
    internal void ReadCompleted(byte[]? data)
    {
        if (data != null && data.Length > 0)
        {
            Data = data;
        }
        else
        {
            Data = new byte[0];
        }

        _readHandle.Success = true;
        _readHandle.Handle.Set();
    }

    internal void WriteFailed()
    {
        _ready = _ready && _owner.State == BLEDeviceState.Connected;
        _writeHandle.Success = false;
        _writeHandle.Handle.Set();
    }

    internal void WriteCompleted()
    {
        _writeHandle.Success = true;
        _writeHandle.Handle.Set();
    }

    /// <summary>
    /// Drops every subscriber without calling UnregisterForUpdates. It then fails and releases both
    /// handles, so pending Read and Write calls wake up and throw the disconnected exception.
    /// </summary>
    internal void Disconnected()
    {
        onCharacteristicChanged = null;
        _ready = false;

        _writeHandle.Success = false;
        _readHandle.Success = false;
        _readHandle.Handle.Set();
        _writeHandle.Handle.Set();
    }

    public Task<List<IBLEDescriptor>> DiscoverDescriptors()
    {
        return Task.FromResult(Descriptors);
    }

    public IBLEService Service => _service;

    /// <summary>
    /// Converts the Java UUID to a string and parses that string back into a Guid on every access.
    /// </summary>
    public Guid UUID => Guid.Parse(characteristic.Uuid!.ToString()!);

    public string? Name => UUID.ToString();

    /// <summary>
    /// Inside the setter, "value" is the incoming argument and "this.value" is the field. Every
    /// assignment raises the event, even when the bytes have not changed.
    /// </summary>
    public byte[] Data
    {
        get => value ?? new byte[0];
        internal set
        {
            Logger.Trace(
                "Data changed for class {0} with UUID {1}. Old Data: {2}. New Data: {3}", 
                Name ?? "Unknown",
                UUID, 
                this.value,
                value);
            this.value = value;
            onCharacteristicChanged?.Invoke(this);
            Logger.Trace("OnCharacteristicChanged invoked for class {0} with UUID {1}.", Name ?? "Unknown", UUID);
        }
    }

    /// <summary>
    /// Each Android property bit maps to the matching BLEProperty flag. For example, Read together
    /// with Notify produces BLEProperty.Read | BLEProperty.Notify. Any other bits are ignored.
    /// </summary>
    public BLEProperty Properties
    {
        get
        {
            var p = BLEProperty.None;
            if ((characteristic.Properties & GattProperty.Read) != 0)
            {
                p |= BLEProperty.Read;
            }

            if ((characteristic.Properties & GattProperty.Write) != 0)
            {
                p |= BLEProperty.Write;
            }

            if ((characteristic.Properties & GattProperty.WriteNoResponse) != 0)
            {
                p |= BLEProperty.WriteWithoutResponse;
            }

            if ((characteristic.Properties & GattProperty.Broadcast) != 0)
            {
                p |= BLEProperty.Broadcast;
            }

            if ((characteristic.Properties & GattProperty.Notify) != 0)
            {
                p |= BLEProperty.Notify;
            }

            if ((characteristic.Properties & GattProperty.Indicate) != 0)
            {
                p |= BLEProperty.Indicate;
            }

            return p;
        }
    }

    /// <summary>
    /// Returns a new list on each access, so callers cannot change the internal collection.
    /// DiscoverDescriptors returns this snapshot, which was built in the constructor.
    /// </summary>
    public List<IBLEDescriptor> Descriptors => new(_descriptors);
}
