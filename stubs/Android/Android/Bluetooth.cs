// Stand-in for Android: Android.Bluetooth (the adapter reports on; a scan hears only what the host put on the air; only an accessory or a hearing instrument the host put on the air answers a connection).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Util;

namespace Android.Bluetooth
{
    public enum State { Off = 10, TurningOn = 11, On = 12, TurningOff = 13, Locked = 14, Searching = 15, Connecting = 1, Connected = 2, Disconnecting = 3, Disconnected = 0 }
    public enum ProfileState { Disconnected = 0, Connecting = 1, Connected = 2, Disconnecting = 3 }
    public enum ProfileType { Headset = 1, A2dp = 2, Health = 3, Gatt = 7, GattServer = 8, HearingAid = 21, LeAudio = 22 }
    public enum GattStatus { Success = 0, ReadNotPermitted = 2, WriteNotPermitted = 3, InsufficientAuthentication = 5, RequestNotSupported = 6, InvalidOffset = 7, InvalidAttributeLength = 13, InsufficientEncryption = 15, ConnectionCongested = 143, Failure = 257 }
    [Flags]
    public enum GattProperty { Broadcast = 1, Read = 2, WriteNoResponse = 4, Write = 8, Notify = 16, Indicate = 32, SignedWrite = 64, ExtendedProps = 128 }
    public enum GattWriteType { NoResponse = 1, Default = 2, Signed = 4 }
    public enum BluetoothTransports { Auto = 0, Bredr = 1, Le = 2 }
    public enum Bond { None = 10, Bonding = 11, Bonded = 12 }
    public enum BluetoothDeviceType { Unknown = 0, Classic = 1, Le = 2, Dual = 3 }
    public enum GattConnectionPriority { Balanced = 0, High = 1, LowPower = 2 }

    public interface IBluetoothProfile : IJavaObject
    {
        IList<BluetoothDevice> ConnectedDevices { get; }
        ProfileState GetConnectionState(BluetoothDevice device);
    }

    public static class BluetoothProfile
    {
        public const string ExtraState = "android.bluetooth.profile.extra.STATE";
        public const string ExtraPreviousState = "android.bluetooth.profile.extra.PREVIOUS_STATE";
    }

    /// <summary>The headset profile's broadcasts.</summary>
    public static class BluetoothHeadset
    {
        public const string ActionConnectionStateChanged = "android.bluetooth.headset.profile.action.CONNECTION_STATE_CHANGED";
        public const string ActionAudioStateChanged = "android.bluetooth.headset.profile.action.AUDIO_STATE_CHANGED";
    }

    public interface IBluetoothProfileServiceListener : IJavaObject
    {
        void OnServiceConnected(ProfileType profile, IBluetoothProfile proxy);
        void OnServiceDisconnected(ProfileType profile);
    }

    sealed class ProfileProxy : Java.Lang.Object, IBluetoothProfile
    {
        /// <summary>
        /// Always empty and Disconnected, so no device ever shows up through a profile proxy.
        /// </summary>
        public IList<BluetoothDevice> ConnectedDevices => new List<BluetoothDevice>();
        public ProfileState GetConnectionState(BluetoothDevice device) => ProfileState.Disconnected;
    }

    public class BluetoothManager : Java.Lang.Object
    {
        internal BluetoothManager() { }
        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;
        /// <summary>
        /// Always empty, even for Gatt with a connected device, while Android lists the connected
        /// devices.
        /// </summary>
        public IList<BluetoothDevice> GetConnectedDevices(ProfileType profile) => new List<BluetoothDevice>();
        public IList<BluetoothDevice> GetDevicesMatchingConnectionStates(ProfileType profile, int[] states) => new List<BluetoothDevice>();
        public ProfileState GetConnectionState(BluetoothDevice device, ProfileType profile) => profile == ProfileType.Gatt && device.GattConnected ? ProfileState.Connected : ProfileState.Disconnected;
    }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ActionConnectionStateChanged = "android.bluetooth.adapter.action.CONNECTION_STATE_CHANGED";
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";
        public const string ExtraPreviousState = "android.bluetooth.adapter.extra.PREVIOUS_STATE";
        public const string ExtraConnectionState = "android.bluetooth.adapter.extra.CONNECTION_STATE";

        readonly Dictionary<string, BluetoothDevice> devices = new Dictionary<string, BluetoothDevice>(StringComparer.OrdinalIgnoreCase);
        BluetoothAdapter() { }
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public State State { get; private set; } = State.On;
        public bool IsEnabled => State == State.On;
        public string Name { get; set; } = "Android";
        public string Address => "02:00:00:00:00:00";
        public LE.BluetoothLeScanner BluetoothLeScanner => IsEnabled ? LE.BluetoothLeScanner.Instance : null;
        public ICollection<BluetoothDevice> BondedDevices => devices.Values.Where(d => d.BondState == Bond.Bonded).ToList();
        public bool IsDiscovering => false;

        void SetState(State next)
        {
            var previous = State;
            if (previous == next) return;
            State = next;
            Android.App.Application.Context.SendBroadcast(new Intent(ActionStateChanged).PutExtra(ExtraState, (int)next).PutExtra(ExtraPreviousState, (int)previous));
        }
        /// <summary>
        /// The switch is immediate with one broadcast, skipping TurningOn and TurningOff, which
        /// Android passes through.
        /// </summary>
        public bool Enable() { SetState(State.On); return true; }
        public bool Disable() { SetState(State.Off); return true; }

        public BluetoothDevice GetRemoteDevice(string address)
        {
            lock (devices)
            {
                // Any string is accepted and upper-cased, while Android throws on an address that
                // is not valid; lookups here ignore case.
                if (!devices.TryGetValue(address, out var d)) devices[address] = d = new BluetoothDevice(address.ToUpperInvariant());
                return d;
            }
        }

        /// <summary>Connects the listener to a profile proxy (on the main loop); no device is connected to it.</summary>
        public bool GetProfileProxy(Context context, IBluetoothProfileServiceListener listener, ProfileType profile)
        {
            new Handler(Looper.MainLooper).Post(() => listener.OnServiceConnected(profile, new ProfileProxy()));
            return true;
        }
        public void CloseProfileProxy(ProfileType profile, IBluetoothProfile proxy) { }
        public int IsLeAudioSupported() => 11;
        /// <summary>
        /// Always Disconnected, whatever is connected.
        /// </summary>
        public ProfileState GetProfileConnectionState(ProfileType profile) => ProfileState.Disconnected;
        /// <summary>
        /// No remote device ever connects to these server sockets.
        /// </summary>
        public BluetoothServerSocket ListenUsingL2capChannel() => new BluetoothServerSocket();
        public BluetoothServerSocket ListenUsingInsecureL2capChannel() => new BluetoothServerSocket();
        /// <summary>
        /// Classic discovery never starts here, so ActionFound is never sent.
        /// </summary>
        public bool StartDiscovery() => false;
        public bool CancelDiscovery() => true;
        public static bool CheckBluetoothAddress(string address) => address != null && System.Text.RegularExpressions.Regex.IsMatch(address, "^([0-9A-F]{2}:){5}[0-9A-F]{2}$");
    }

    public sealed class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ActionAclConnected = "android.bluetooth.device.action.ACL_CONNECTED";
        public const string ActionAclDisconnected = "android.bluetooth.device.action.ACL_DISCONNECTED";
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";
        public const string ExtraPreviousBondState = "android.bluetooth.device.extra.PREVIOUS_BOND_STATE";
        public const int TransportLe = (int)BluetoothTransports.Le;

        internal BluetoothDevice(string address) { Address = address; }
        public string Address { get; }
        /// <summary>The local name heard in the device's last advertisement, as Android caches it.</summary>
        public string Name { get; internal set; }
        public string Alias => null;
        public Bond BondState { get; private set; } = Bond.None;
        /// <summary>
        /// Always Le, whatever the device is.
        /// </summary>
        public BluetoothDeviceType Type => BluetoothDeviceType.Le;
        /// <summary>The accessory or instrument at this address that answers, once the host put it on the air.</summary>
        internal LE.Remote Remote { get; set; }
        internal bool GattConnected { get; set; }
        internal BluetoothGatt Gatt { get; set; }
        public ParcelUuid[] GetUuids() => null;
        /// <summary>Bonding needs the remote device to answer: only an accessory does, and bonds; otherwise the bond falls back to none.</summary>
        public bool CreateBond()
        {
            BondState = Bond.Bonding;
            Broadcast(Bond.None);
            new Handler(Looper.MainLooper).PostDelayed(() => { BondState = Remote is LE.Accessory ? Bond.Bonded : Bond.None; Broadcast(Bond.Bonding); }, 1000);
            return true;
        }
        void Broadcast(Bond previous) => Android.App.Application.Context.SendBroadcast(new Intent(ActionBondStateChanged).PutExtra(ExtraDevice, this).PutExtra(ExtraBondState, (int)BondState).PutExtra(ExtraPreviousBondState, (int)previous));
        public bool RemoveBond() { BondState = Bond.None; return true; }
        /// <summary>
        /// autoConnect and the transport are ignored, and every call makes a new BluetoothGatt that
        /// replaces the device's previous one.
        /// </summary>
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback) => new BluetoothGatt(this, callback);
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback, BluetoothTransports transport) => new BluetoothGatt(this, callback);
        /// <summary>
        /// The psm is ignored, and the socket only echoes its own output, without reaching the
        /// device.
        /// </summary>
        public BluetoothSocket CreateL2capChannel(int psm) => new BluetoothSocket();
        public BluetoothSocket CreateInsecureL2capChannel(int psm) => new BluetoothSocket();
        public override string ToString() => Address;
        public override bool Equals(object obj) => obj is BluetoothDevice d && d.Address == Address;
        public override int GetHashCode() => Address.GetHashCode();
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        protected BluetoothGattCallback() { }
        protected BluetoothGattCallback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) { }
        public virtual void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status) { }
        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status) { }
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, [GeneratedEnum] GattStatus status, [GeneratedEnum] ProfileState newState) { }
        public virtual void OnDescriptorRead(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, [GeneratedEnum] GattStatus status) { }
        public virtual void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, [GeneratedEnum] GattStatus status) { }
        public virtual void OnMtuChanged(BluetoothGatt gatt, int mtu, [GeneratedEnum] GattStatus status) { }
        public virtual void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, [GeneratedEnum] GattStatus status) { }
        public virtual void OnReliableWriteCompleted(BluetoothGatt gatt, [GeneratedEnum] GattStatus status) { }
        public virtual void OnServicesDiscovered(BluetoothGatt gatt, [GeneratedEnum] GattStatus status) { }
    }

    /// <summary>
    /// A GATT client. An accessory or instrument the host put on the air answers it (connection, discovery, reads and
    /// writes, descriptor writes, and a notification of a written value while notifications of it are on, through the
    /// callback on the main loop); to any other device requests are accepted and no callback follows.
    /// </summary>
    public sealed class BluetoothGatt : Java.Lang.Object
    {
        readonly HashSet<UUID> notifying = new HashSet<UUID>();
        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback) { Device = device; Callback = callback; device.Gatt = this; Connect(); }
        internal BluetoothGattCallback Callback { get; }
        public BluetoothDevice Device { get; }
        public IList<BluetoothGattService> Services { get; } = new List<BluetoothGattService>();
        public BluetoothGattService GetService(UUID uuid) => Services.FirstOrDefault(s => s.Uuid.Equals(uuid));
        bool Answer(Action<LE.Remote> answer)
        {
            new Handler(Looper.MainLooper).Post(() => { if (Device.Remote != null) answer(Device.Remote); });
            return true;
        }
        public bool Connect() => Answer(a => { Device.GattConnected = true; Callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected); });
        public void Disconnect() => Answer(a => { Device.GattConnected = false; Callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected); });
        /// <summary>
        /// Does nothing, so callbacks that are already queued still arrive after Close, unlike
        /// Android, where a closed client gets none.
        /// </summary>
        public void Close() { }
        public bool DiscoverServices() => Answer(a => { Services.Clear(); Services.Add(a.Service()); Callback.OnServicesDiscovered(this, GattStatus.Success); });
        public bool ReadCharacteristic(BluetoothGattCharacteristic characteristic) =>
            Answer(a => { characteristic.SetValue(a.Read(characteristic.Uuid)); Callback.OnCharacteristicRead(this, characteristic, GattStatus.Success); });
        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic) =>
            Answer(a =>
            {
                a.Write(characteristic.Uuid, characteristic.GetValue());
                Callback.OnCharacteristicWrite(this, characteristic, GattStatus.Success);
                if (notifying.Contains(characteristic.Uuid)) { characteristic.SetValue(a.Read(characteristic.Uuid)); Callback.OnCharacteristicChanged(this, characteristic); }
            });
        /// <summary>
        /// Returns true but never calls OnDescriptorRead, unlike Android, which reports the read
        /// through the callback.
        /// </summary>
        public bool ReadDescriptor(BluetoothGattDescriptor descriptor) => true;
        public bool WriteDescriptor(BluetoothGattDescriptor descriptor) => Answer(a => Callback.OnDescriptorWrite(this, descriptor, GattStatus.Success));
        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            if (enable) notifying.Add(characteristic.Uuid); else notifying.Remove(characteristic.Uuid);
            return true;
        }
        /// <summary>
        /// No OnMtuChanged follows, while Android reports the negotiated MTU.
        /// </summary>
        public bool RequestMtu(int mtu) => true;
        /// <summary>
        /// No OnReadRemoteRssi follows, while Android reports the signal strength.
        /// </summary>
        public bool ReadRemoteRssi() => true;
        public bool RequestConnectionPriority(GattConnectionPriority connectionPriority) => true;
        public bool Refresh() => true;
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        /// <summary>
        /// The service type is dropped, and characteristics and descriptors likewise drop their
        /// permissions.
        /// </summary>
        public BluetoothGattService(UUID uuid, GattServiceType serviceType) { Uuid = uuid; }
        public UUID Uuid { get; }
        public IList<BluetoothGattCharacteristic> Characteristics { get; } = new List<BluetoothGattCharacteristic>();
        public bool AddCharacteristic(BluetoothGattCharacteristic characteristic) { characteristic.Service = this; Characteristics.Add(characteristic); return true; }
        public BluetoothGattCharacteristic GetCharacteristic(UUID uuid) => Characteristics.FirstOrDefault(c => c.Uuid.Equals(uuid));
    }

    public enum GattServiceType { Primary = 0, Secondary = 1 }
    [Flags]
    public enum GattPermission { Read = 1, ReadEncrypted = 2, Write = 16, WriteEncrypted = 32 }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        byte[] value;
        public BluetoothGattCharacteristic(UUID uuid, GattProperty properties, GattPermission permissions) { Uuid = uuid; Properties = properties; }
        public UUID Uuid { get; }
        public BluetoothGattService Service { get; internal set; }
        public GattProperty Properties { get; }
        public GattWriteType WriteType { get; set; } = GattWriteType.Default;
        public IList<BluetoothGattDescriptor> Descriptors { get; } = new List<BluetoothGattDescriptor>();
        public bool AddDescriptor(BluetoothGattDescriptor descriptor) { descriptor.Characteristic = this; Descriptors.Add(descriptor); return true; }
        public BluetoothGattDescriptor GetDescriptor(UUID uuid) => Descriptors.FirstOrDefault(d => d.Uuid.Equals(uuid));
        public byte[] GetValue() => value;
        public bool SetValue(byte[] value) { this.value = value; return true; }
    }

    public class BluetoothGattDescriptor : Java.Lang.Object
    {
        public static IList<byte> EnableNotificationValue => new byte[] { 1, 0 };
        public static IList<byte> EnableIndicationValue => new byte[] { 2, 0 };
        public static IList<byte> DisableNotificationValue => new byte[] { 0, 0 };
        byte[] value;
        public BluetoothGattDescriptor(UUID uuid, GattDescriptorPermission permissions) { Uuid = uuid; }
        public UUID Uuid { get; }
        public BluetoothGattCharacteristic Characteristic { get; internal set; }
        public byte[] GetValue() => value;
        public bool SetValue(byte[] value) { this.value = value; return true; }
    }

    [Flags]
    public enum GattDescriptorPermission { Read = 1, Write = 16 }

    /// <summary>An L2CAP socket: what is written to its output can be read back from its input.</summary>
    public sealed class BluetoothSocket : Java.Lang.Object
    {
        readonly MemoryStream buffer = new MemoryStream();
        public Stream InputStream => buffer;
        public Stream OutputStream => buffer;
        public bool IsConnected { get; private set; }
        public void Connect() => IsConnected = true;
        public Task ConnectAsync() { Connect(); return Task.CompletedTask; }
        public void Close() { IsConnected = false; }
    }

    /// <summary>An L2CAP server socket: no remote device connects, so an accept waits until the socket is closed.</summary>
    public sealed class BluetoothServerSocket : Java.Lang.Object
    {
        static int nextPsm = 0x80;
        readonly TaskCompletionSource<BluetoothSocket> accepted = new TaskCompletionSource<BluetoothSocket>();
        public int Psm { get; } = nextPsm++;
        public Task<BluetoothSocket> AcceptAsync() => accepted.Task;
        public BluetoothSocket Accept() => accepted.Task.GetAwaiter().GetResult();
        public void Close() => accepted.TrySetException(new Java.IO.IOException("socket closed"));
    }
}

namespace Android.Bluetooth.LE
{
    public enum ScanFailure { AlreadyStarted = 1, ApplicationRegistrationFailed = 2, InternalError = 3, FeatureUnsupported = 4 }
    public enum ScanCallbackType { AllMatches = 1, FirstMatch = 2, MatchLost = 4 }
    public enum ScanMode { Opportunistic = -1, LowPower = 0, Balanced = 1, LowLatency = 2 }

    public sealed class BluetoothLeScanner : Java.Lang.Object
    {
        internal static readonly BluetoothLeScanner Instance = new BluetoothLeScanner();
        readonly Dictionary<ScanCallback, IList<ScanFilter>> running = new Dictionary<ScanCallback, IList<ScanFilter>>();
        static readonly Dictionary<string, byte[]> air = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The scans running now.</summary>
        public int ActiveScans { get { lock (running) return running.Count; } }
        /// <summary>
        /// Starting a scan with a callback that is already running just replaces its filters and
        /// replays what is on the air, while Android fails it with AlreadyStarted.
        /// </summary>
        public void StartScan(ScanCallback callback) => StartScan(null, null, callback);
        /// <summary>
        /// The settings are ignored: results never come batched through OnBatchScanResults, even
        /// with a report delay, unlike Android.
        /// </summary>
        public void StartScan(IList<ScanFilter> filters, ScanSettings settings, ScanCallback callback)
        {
            lock (running) running[callback] = filters;
            lock (air) foreach (var heard in air) Hear(callback, filters, heard.Key, heard.Value);
        }
        public void StopScan(ScanCallback callback) { lock (running) running.Remove(callback); }

        /// <summary>
        /// The host puts a device near the phone that advertises the given record (AD structures: length, type,
        /// data), until <see cref="TakeOffAir"/>: running scans and scans started later hear it when one of their
        /// filters matches it, on the main loop.
        /// </summary>
        public static void PutOnAir(string address, byte[] advertisement)
        {
            lock (air) air[address] = advertisement;
            lock (Instance.running) foreach (var scan in Instance.running) Hear(scan.Key, scan.Value, address, advertisement);
        }

        /// <summary>Takes the device off the air: its connection, if any, drops (connection timeout).</summary>
        public static void TakeOffAir(string address)
        {
            lock (air) air.Remove(address);
            var device = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(address);
            device.Remote = null;
            if (device.GattConnected)
            {
                device.GattConnected = false;
                new Handler(Looper.MainLooper).Post(() => device.Gatt.Callback.OnConnectionStateChange(device.Gatt, (GattStatus)8, ProfileState.Disconnected));
            }
        }

        /// <summary>The host puts a hearing instrument near the phone, until <see cref="TakeOffAir"/> (see <see cref="Instrument"/>).</summary>
        public static void PutInstrumentOnAir(string address, string service, string characteristic) =>
            BluetoothAdapter.DefaultAdapter.GetRemoteDevice(address).Remote = new Instrument(UUID.FromString(service), UUID.FromString(characteristic));

        /// <summary>The host puts an accessory near the phone, in pairing mode, until <see cref="TakeOffAir"/> (see <see cref="Accessory"/>).</summary>
        public static void PutAccessoryOnAir(string address, string name, int type, byte[] serialNumber, Version firmware, int batteryLevel) =>
            new Accessory(address, name, (byte)type, serialNumber, firmware, batteryLevel).Advertise();

        /// <summary>
        /// The host puts an Auracast broadcast source near the phone: it advertises its name, a new Broadcast_ID
        /// and the public broadcast features (encrypted when it has a code) and, folded in from its periodic train,
        /// its BIGInfo; an encrypted one ends that with a session key diversifier and the first eight bytes of its
        /// HMAC-SHA256 keyed with the code (16 bytes, zero padded), which only the right code reproduces.
        /// </summary>
        public static void PutBroadcastOnAir(string address, string name, string code = null)
        {
            var bigInfo = new byte[33];
            if (code != null)
            {
                var key = new byte[16];
                System.Text.Encoding.UTF8.GetBytes(code, 0, code.Length, key, 0);
                var diversifier = System.Security.Cryptography.RandomNumberGenerator.GetBytes(16);
                bigInfo = bigInfo.Concat(diversifier).Concat(System.Security.Cryptography.HMACSHA256.HashData(key, diversifier).Take(8)).ToArray();
            }
            byte[] Structure(byte type, params byte[] data) => new[] { (byte)(data.Length + 1), type }.Concat(data).ToArray();
            PutOnAir(address, Structure(0x09, System.Text.Encoding.UTF8.GetBytes(name))
                .Concat(Structure(0x16, new byte[] { 0x52, 0x18 }.Concat(System.Security.Cryptography.RandomNumberGenerator.GetBytes(3)).ToArray()))
                .Concat(Structure(0x16, 0x56, 0x18, (byte)(code != null ? 0x03 : 0x02), 0x00))
                .Concat(Structure(0x2C, bigInfo)).ToArray());
        }

        static void Hear(ScanCallback callback, IList<ScanFilter> filters, string address, byte[] advertisement)
        {
            var structures = ScanRecord.Structures(advertisement).ToList();
            string Short(byte[] data, int at) => $"0000{data[at] | data[at + 1] << 8:x4}-0000-1000-8000-00805f9b34fb";
            var serviceData = structures.Where(s => s.Type == 0x16 && s.Data.Length >= 2).Select(s => Short(s.Data, 0))
                .Concat(structures.Where(s => s.Type == 0x21 && s.Data.Length >= 16).Select(s => new Guid(Convert.ToHexString(s.Data.Take(16).Reverse().ToArray())).ToString()));
            var services = structures.Where(s => s.Type == 0x02 || s.Type == 0x03).SelectMany(s => Enumerable.Range(0, s.Data.Length / 2).Select(i => Short(s.Data, 2 * i)));
            bool Has(ParcelUuid uuid, IEnumerable<string> uuids) => uuids.Any(u => ParcelUuid.FromString(u).Equals(uuid));
            if (filters != null && filters.Count > 0 && !filters.Any(f => (f.ServiceDataUuid == null || Has(f.ServiceDataUuid, serviceData))
                    && (f.ServiceUuid == null || Has(f.ServiceUuid, services)) && (f.DeviceAddress == null || string.Equals(f.DeviceAddress, address, StringComparison.OrdinalIgnoreCase))))
                return;
            var device = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(address);
            var name = structures.LastOrDefault(s => s.Type == 0x08 || s.Type == 0x09).Data;
            var flags = structures.FirstOrDefault(s => s.Type == 0x01).Data;
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (name != null) device.Name = System.Text.Encoding.UTF8.GetString(name);
                // The RSSI is always -50 and the type always AllMatches, whatever the settings ask
                // for.
                callback.OnScanResult(ScanCallbackType.AllMatches, new ScanResult(device, new ScanRecord(advertisement, flags?.Length > 0 ? flags[0] : -1), -50));
            });
        }
        /// <summary>
        /// Does nothing, since results are never held back.
        /// </summary>
        public void FlushPendingScanResults(ScanCallback callback) { }
    }

    /// <summary>
    /// An accessory near the phone (<see cref="BluetoothLeScanner.PutAccessoryOnAir"/>). About once a second it advertises its
    /// name, data for the accessory service and its manufacturer data (company 0x0089, type, flags: 1 bondable, serial number
    /// (5 bytes), firmware version (major, minor, build as 2 bytes little endian), battery level). It bonds, and answers a
    /// connection with the accessory service, whose characteristics keep what is written to them: settings (stereo and
    /// encryption on, volume 6, no delay, its name, no code), firmware version, automatic streaming (off), firmware
    /// certificate, control point and image. The firmware image written in parts to the image characteristic begins with its version, which the control
    /// point's apply command (1) installs and advertises; any other command (abort is 2) drops the image.
    /// </summary>
    internal sealed class Accessory : Remote
    {
        static UUID Uuid(int last) => UUID.FromString($"7d74f4bd-c74a-4431-862c-cce8843715{last:x2}");
        static readonly UUID Settings = Uuid(0x93), FirmwareVersion = Uuid(0x94), ControlPoint = Uuid(0x97), ImageData = Uuid(0x9b);
        readonly string address, name;
        readonly byte[] manufacturerData;
        readonly Dictionary<UUID, byte[]> values = new Dictionary<UUID, byte[]>();
        readonly List<byte> image = new List<byte>();

        internal Accessory(string address, string name, byte type, byte[] serialNumber, Version firmware, int batteryLevel)
        {
            this.address = address;
            this.name = name;
            manufacturerData = new byte[] { 0x89, 0x00, type, 1 }.Concat(serialNumber).Concat(new byte[] { (byte)firmware.Major, (byte)firmware.Minor, (byte)firmware.Build, (byte)(firmware.Build >> 8), (byte)batteryLevel }).ToArray();
            var settings = new byte[53];
            settings[0] = settings[1] = 1;
            settings[2] = 6;
            System.Text.Encoding.UTF8.GetBytes(name).Take(32).ToArray().CopyTo(settings, 5);
            values[Settings] = settings;
            values[FirmwareVersion] = manufacturerData.Skip(9).Take(4).ToArray();
            values[Uuid(0x96)] = new byte[1];
            foreach (var other in new[] { ControlPoint, Uuid(0x9a), ImageData })
                values[other] = Array.Empty<byte>();
            BluetoothAdapter.DefaultAdapter.GetRemoteDevice(address).Remote = this;
        }

        internal void Advertise()
        {
            byte[] Structure(byte type, byte[] data) => new[] { (byte)(data.Length + 1), type }.Concat(data).ToArray();
            var service = Convert.FromHexString(Uuid(0x92).ToString().Replace("-", "")).Reverse().ToArray();
            BluetoothLeScanner.PutOnAir(address, Structure(0x09, System.Text.Encoding.UTF8.GetBytes(name)).Concat(Structure(0x21, service)).Concat(Structure(0xFF, manufacturerData)).ToArray());
            new Handler(Looper.MainLooper).PostDelayed(() => { if (BluetoothAdapter.DefaultAdapter.GetRemoteDevice(address).Remote == this) Advertise(); }, 1000);
        }

        internal override BluetoothGattService Service()
        {
            var service = new BluetoothGattService(Uuid(0x92), GattServiceType.Primary);
            foreach (var uuid in values.Keys)
                service.AddCharacteristic(new BluetoothGattCharacteristic(uuid, GattProperty.Read | GattProperty.Write, GattPermission.Read | GattPermission.Write));
            return service;
        }

        internal override byte[] Read(UUID characteristic) => (byte[])values[characteristic].Clone();

        internal override void Write(UUID characteristic, byte[] data)
        {
            if (characteristic.Equals(ImageData))
                image.AddRange(data);
            else if (characteristic.Equals(ControlPoint) && data[0] == 1 && image.Count >= 4)
            {
                values[FirmwareVersion] = image.Take(4).ToArray();
                values[FirmwareVersion].CopyTo(manufacturerData, 9);
                image.Clear();
            }
            else if (characteristic.Equals(ControlPoint))
                image.Clear();
            else
                values[characteristic] = data;
        }
    }

    /// <summary>A device on the air that answers a GATT client with its service.</summary>
    internal abstract class Remote
    {
        internal abstract BluetoothGattService Service();
        internal abstract byte[] Read(UUID characteristic);
        internal abstract void Write(UUID characteristic, byte[] data);
    }

    /// <summary>
    /// A hearing instrument near the phone (<see cref="BluetoothLeScanner.PutInstrumentOnAir"/>): it answers a connection with
    /// the service the host named, holding one characteristic (read, write, write without response, notify, with its client
    /// configuration descriptor) that keeps the bytes last written to it and answers reads with them. Its own protocol is not
    /// known here: the bytes have no meaning to it.
    /// </summary>
    internal sealed class Instrument : Remote
    {
        readonly UUID service, characteristic;
        byte[] value = Array.Empty<byte>();

        internal Instrument(UUID service, UUID characteristic) { this.service = service; this.characteristic = characteristic; }

        internal override BluetoothGattService Service()
        {
            var gattService = new BluetoothGattService(service, GattServiceType.Primary);
            var gattCharacteristic = new BluetoothGattCharacteristic(characteristic, GattProperty.Read | GattProperty.Write | GattProperty.WriteNoResponse | GattProperty.Notify, GattPermission.Read | GattPermission.Write);
            gattCharacteristic.AddDescriptor(new BluetoothGattDescriptor(UUID.FromString("00002902-0000-1000-8000-00805f9b34fb"), GattDescriptorPermission.Read | GattDescriptorPermission.Write));
            gattService.AddCharacteristic(gattCharacteristic);
            return gattService;
        }

        internal override byte[] Read(UUID uuid) => (byte[])value.Clone();

        internal override void Write(UUID uuid, byte[] data) => value = (byte[])data.Clone();
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        protected ScanCallback() { }
        protected ScanCallback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void OnBatchScanResults(IList<ScanResult> results) { }
        public virtual void OnScanFailed(ScanFailure errorCode) { }
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result) { }
    }

    public sealed class ScanRecord : Java.Lang.Object
    {
        readonly byte[] bytes;
        internal ScanRecord(byte[] bytes, int flags) { this.bytes = bytes; AdvertiseFlags = flags; }
        public int AdvertiseFlags { get; }
        /// <summary>
        /// Always null, while Android parses the local name out of the record; the name reaches the
        /// device's Name instead.
        /// </summary>
        public string DeviceName => null;
        public byte[] GetBytes() => bytes;

        /// <summary>The record's AD structures (length, type, data), up to the first empty one.</summary>
        internal static IEnumerable<(byte Type, byte[] Data)> Structures(byte[] record)
        {
            for (var i = 0; i + 1 < record.Length && record[i] > 0 && i + record[i] < record.Length; i += record[i] + 1)
                yield return (record[i + 1], record.Skip(i + 2).Take(record[i] - 1).ToArray());
        }
    }

    public sealed class ScanResult : Java.Lang.Object
    {
        public ScanResult(BluetoothDevice device, ScanRecord scanRecord, int rssi) { Device = device; ScanRecord = scanRecord; Rssi = rssi; }
        public BluetoothDevice Device { get; }
        public ScanRecord ScanRecord { get; }
        public int Rssi { get; }
        /// <summary>
        /// Always true, whatever the record was.
        /// </summary>
        public bool IsLegacy => true;
        public bool IsConnectable => true;
        public override string ToString() => $"ScanResult{{device={Device}, scanRecord={ScanRecord}, rssi={Rssi}, eventType=27, primaryPhy=1}}";
    }

    public sealed class ScanFilter : Java.Lang.Object
    {
        public ParcelUuid ServiceDataUuid { get; private set; }
        public ParcelUuid ServiceUuid { get; private set; }
        public string DeviceAddress { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly ScanFilter filter = new ScanFilter();
            /// <summary>
            /// Only the UUID is kept and the data bytes are ignored, so a filter matches on the
            /// UUID alone, while Android also matches the data.
            /// </summary>
            public Builder SetServiceData(ParcelUuid serviceDataUuid, byte[] serviceData) { filter.ServiceDataUuid = serviceDataUuid; return this; }
            public Builder SetServiceUuid(ParcelUuid serviceUuid) { filter.ServiceUuid = serviceUuid; return this; }
            public Builder SetDeviceAddress(string deviceAddress) { filter.DeviceAddress = deviceAddress; return this; }
            public ScanFilter Build() => filter;
        }
    }

    public sealed class ScanSettings : Java.Lang.Object
    {
        public bool Legacy { get; private set; } = true;
        public ScanMode ScanMode { get; private set; } = ScanMode.LowPower;
        public long ReportDelayMillis { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly ScanSettings settings = new ScanSettings();
            public Builder SetLegacy(bool legacy) { settings.Legacy = legacy; return this; }
            public Builder SetScanMode(ScanMode scanMode) { settings.ScanMode = scanMode; return this; }
            public Builder SetReportDelay(long reportDelayMillis) { settings.ReportDelayMillis = reportDelayMillis; return this; }
            public ScanSettings Build() => settings;
        }
    }
}

namespace Android.OS
{
    public sealed class ParcelUuid : Java.Lang.Object, IParcelable
    {
        public ParcelUuid(UUID uuid) { Uuid = uuid; }
        public UUID Uuid { get; }
        public static ParcelUuid FromString(string uuid) => new ParcelUuid(UUID.FromString(uuid));
        public override string ToString() => Uuid.ToString();
        public override bool Equals(object obj) => obj is ParcelUuid p && p.Uuid.Equals(Uuid);
        public override int GetHashCode() => Uuid.GetHashCode();
    }
}
