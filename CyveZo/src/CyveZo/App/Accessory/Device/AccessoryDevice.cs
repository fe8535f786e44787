/*
 * Wraps one Bluetooth accessory. Connecting discovers the accessory service and keeps its
 * characteristics by id, and the private Read and Write use them, reconnecting on demand when one
 * is not yet known. Settings are held as raw bytes in ConfigurationCache; each setter changes a
 * copy of those bytes, writes it, and keeps it only after a successful write. Any change of the
 * bytes, including one pushed by a Settings notification, is reported to the owning manager
 * through UpdateDevice. A disconnect clears the discovered characteristics so the next call
 * rediscovers them, and a firmware update streams the image in MTU-sized pieces that
 * StopFirmwareUpdate can cancel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.App.Accessory.DataModels;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.Accessory.Scanning;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;

namespace CyveZo.App.Accessory.Device
{
    /// <summary>
    /// An accessory reached over Bluetooth through its <see cref="AccessoryGatt"/> service. What it
    /// last reported (name, settings bytes, bonded devices) is kept, and the owning accessory
    /// manager is told when that changes.
    /// </summary>
    public class AccessoryDevice : IAccessoryDevice
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AccessoryDevice>();

        /// <summary>
        /// Discovered characteristics by id: filled by Connect, emptied on disconnect, and the only
        /// place Read and Write look.
        /// </summary>
        private readonly Dictionary<Guid, IBLECharacteristics> _characteristics = new Dictionary<Guid, IBLECharacteristics>();
        private IBLEDevice _bleDevice;
        /// <summary>
        /// Source of the running firmware update, or null when none runs; StopFirmwareUpdate
        /// cancels through it.
        /// </summary>
        private CancellationTokenSource _firmwareUpdateCancellation;
        /// <summary>
        /// Restarted at each firmware update start and stopped when it ends, so
        /// FirmwareUpdateElapsedTime keeps the last run's duration afterwards.
        /// </summary>
        private readonly Stopwatch _firmwareUpdateWatch = new Stopwatch();

        /// <summary>
        /// The id falls back to Guid.Empty without a Bluetooth device, and the name prefers the
        /// advertised local name over the Bluetooth device name.
        /// </summary>
        public AccessoryDevice(IAccessoryManager owner, IBLEDevice bleDevice, AccessoryAdvertisementPackage advertisementPackage, bool isDemoDevice)
            : this(owner, bleDevice?.UUID ?? Guid.Empty, advertisementPackage?.LocalName ?? bleDevice?.Name, advertisementPackage, isDemoDevice)
        {
            // Set through the property so the state-change handler is subscribed; the chained
            // constructor leaves it null.
            BleDevice = bleDevice;
        }

        /// <summary>
        /// Used for accessories restored from storage, which get no Bluetooth device here;
        /// AccessoryManager attaches one later for the real ones.
        /// </summary>
        internal AccessoryDevice(IAccessoryManager owner, Guid uuid, string name, AccessoryAdvertisementPackage advertisementPackage, bool isDemoDevice)
        {
            Owner = owner;
            UUID = uuid;
            Name = name;
            AdvertisementPackage = advertisementPackage;
            IsDemoDevice = isDemoDevice;

            // A demo accessory has no Bluetooth to read settings from: it holds those of a new
            // accessory (stereo and encryption on, volume 6, no delay, its name).
            if (isDemoDevice)
            {
                // The array has the full SettingsLength, so WriteSetting and GetAccessorySettings
                // accept it without a read from the accessory.
                ConfigurationCache = new byte[AccessorySettingsConfiguration.SettingsLength];
                AccessoryDeviceHelper.UpdateByteArray(ConfigurationCache, AccessorySettingsConfiguration.StreamModeReadStart, AccessorySettingsConfiguration.StreamModeReadLength, true);
                AccessoryDeviceHelper.UpdateByteArray(ConfigurationCache, AccessorySettingsConfiguration.BigEncryptionEnabledReadStart, AccessorySettingsConfiguration.BigEncryptionEnabledReadLength, true);
                AccessoryDeviceHelper.UpdateByteArray(ConfigurationCache, AccessorySettingsConfiguration.VolumeReadStart, AccessorySettingsConfiguration.VolumeReadLength, (sbyte)6);
                AccessoryDeviceHelper.UpdateByteArray(ConfigurationCache, AccessorySettingsConfiguration.DeviceNameReadStart, AccessorySettingsConfiguration.DeviceNameReadLength, name);
            }
        }

        /// <summary>
        /// Told through UpdateDevice whenever the settings bytes change or the name is set; when
        /// null nothing is reported.
        /// </summary>
        internal IAccessoryManager Owner { get; set; }

        internal IBLEDevice BleDevice
        {
            get => _bleDevice;
            set
            {
                // Moving the subscription from the old device to the new one keeps state events of
                // a replaced device from reaching this accessory.
                if (_bleDevice != null)
                {
                    _bleDevice.OnDeviceStateChanged -= BleDeviceStateChanged;
                }

                _bleDevice = value;

                if (_bleDevice != null)
                {
                    _bleDevice.OnDeviceStateChanged += BleDeviceStateChanged;
                }
            }
        }

        public bool IsDemoDevice { get; }

        /// <summary>
        /// NotSet until an advertisement is known.
        /// </summary>
        public AccessoryType AccessoryType => AdvertisementPackage?.AccessoryType ?? AccessoryType.NotSet;

        public BLEDeviceState? DeviceState => BleDevice?.State;

        public string Name { get; internal set; }

        public Guid UUID { get; }

        public AccessoryAdvertisementPackage AdvertisementPackage { get; private set; }

        /// <summary>
        /// True as soon as a Bluetooth device object is attached, whether or not it is connected.
        /// </summary>
        public bool IsKnown => BleDevice != null;

        public byte[] ConfigurationCache { get; internal set; }

        /// <summary>
        /// Decoded anew on each access; null or short bytes give a default AccessorySettings.
        /// </summary>
        public AccessorySettings SettingsCache => AccessoryDeviceHelper.GetAccessorySettings(ConfigurationCache);

        /// <summary>
        /// Both bonding caches stay null until GetBondedDevices first reads a non-empty list.
        /// </summary>
        public List<byte[]> BondingListCache { get; private set; }

        public Dictionary<byte[], string> BondedDevicesCache { get; private set; }

        /// <summary>
        /// Null without an advertisement; a reported battery level of 0 counts as no battery.
        /// </summary>
        public bool? HasBattery => AdvertisementPackage == null ? (bool?)null : AdvertisementPackage.BatteryLevel > 0;

        public TimeSpan FirmwareUpdateElapsedTime => _firmwareUpdateWatch.Elapsed;

        public BLEBondState BondState => BleDevice?.BondedState ?? BLEBondState.Unknown;

        public event CharacteristicChanged OnControlPointCharacteristicChanged;

        public event CharacteristicChanged OnStatusCharacteristicChanged;

        public event CharacteristicChanged OnFwuStatusEPCharacteristicChanged;

        public event CharacteristicChanged OnFwuCertCharacteristicChanged;

        public event CharacteristicChanged OnFwuImageDataCharacteristicChanged;

        public event CharacteristicChanged OnFwuPSMCharacteristicChanged;

        public event EventHandler<BLEDeviceState> OnDeviceStateChanged;

        public event EventHandler<bool> FirmwareUpdateCompleted;

        public event EventHandler<float> FirmwareUpdateProgress;

        #region Connection

        public async Task<bool> Connect(int? timeout = null, bool onlyDiscoverUnEncryptedCharacteristics = false)
        {
            if (BleDevice == null)
            {
                return false;
            }

            // Without a timeout -1 is passed on; any state other than Connected ends the call with
            // false.
            var state = await BleDevice.Connect(timeout ?? -1);
            if (state != BLEDeviceState.Connected)
            {
                return false;
            }

            // Only the accessory service is asked for; a device without it fails here even though
            // it is connected.
            var services = await BleDevice.DiscoverServices(new List<Guid> { AccessoryGatt.Service });
            var service = services?.FirstOrDefault(s => s.UUID == AccessoryGatt.Service);
            if (service == null)
            {
                Logger.Warn("Accessory {0} has no accessory service", Name);
                return false;
            }

            // The reduced list discovers just FirmwareVersion and Status, so a later read of any
            // other characteristic triggers a full Connect through EnsureCharacteristic.
            var wanted = onlyDiscoverUnEncryptedCharacteristics
                ? new List<Guid> { AccessoryGatt.FirmwareVersion, AccessoryGatt.Status }
                : new List<Guid>
                {
                    AccessoryGatt.Settings, AccessoryGatt.FirmwareVersion, AccessoryGatt.BondingList, AccessoryGatt.AutomaticStreaming,
                    AccessoryGatt.ControlPoint, AccessoryGatt.Status, AccessoryGatt.FwuStatus, AccessoryGatt.FwuCertificate,
                    AccessoryGatt.FwuImageData, AccessoryGatt.FwuPsm,
                };

            var characteristics = await service.DiscoverCharacteristics(wanted);
            foreach (var characteristic in characteristics ?? new List<IBLECharacteristics>())
            {
                // On a repeated discovery the old object's handler is removed before the new
                // object replaces it, so a notification is not raised twice.
                if (_characteristics.TryGetValue(characteristic.UUID, out var known))
                {
                    known.OnCharacteristicChanged -= RaiseCharacteristicChanged;
                }

                _characteristics[characteristic.UUID] = characteristic;
                characteristic.OnCharacteristicChanged += RaiseCharacteristicChanged;
            }

            // True also when no characteristic was found; Read and Write then fail for the missing
            // ones.
            return true;
        }

        public async Task<bool> Disconnect()
        {
            if (BleDevice == null)
            {
                return false;
            }

            // True only when the device reports Disconnected; the characteristic table is cleared
            // by the state handler, not here.
            return await BleDevice.Disconnect() == BLEDeviceState.Disconnected;
        }

        public Task<BLEBondState> CreateBond()
        {
            // Without a Bluetooth device, as for a demo accessory, it answers None without trying.
            return BleDevice == null ? Task.FromResult(BLEBondState.None) : BleDevice.CreateBond();
        }

        public async Task<BLEBondState> TryCreateBond(TimeSpan connectionTimeout)
        {
            if (BleDevice == null)
            {
                return BLEBondState.None;
            }

            // Connects first when needed, with the timeout in whole milliseconds (5 seconds gives
            // 5000); if that fails the current bond state is returned and no bond is attempted.
            if (BleDevice.State != BLEDeviceState.Connected
                && await BleDevice.Connect((int)connectionTimeout.TotalMilliseconds) != BLEDeviceState.Connected)
            {
                return BleDevice.BondedState;
            }

            return await BleDevice.CreateBond();
        }

        public void UpdateAdvertisementPackageData(AccessoryAdvertisementPackage newAdvertisementPackage)
        {
            // Replaces the reference only; nothing is saved or reported to the owner here.
            AdvertisementPackage = newAdvertisementPackage;
        }

        #endregion

        #region Reading

        public async Task<(bool Success, Version Version)> GetFirmwareVersion()
        {
            var data = await Read(AccessoryGatt.FirmwareVersion);
            if (data == null || data.Length < 4)
            {
                // A failed or short read still answers with the advertised version, flagged as not
                // read.
                return (false, AdvertisementPackage?.AccessoryFirmwareVersion);
            }

            // Bytes 0 and 1 are major and minor, bytes 2 and 3 a 16-bit build in BitConverter
            // order: 01 02 0A 00 gives 1.2.10 on a little-endian platform.
            return (true, new Version(data[0], data[1], BitConverter.ToUInt16(data, 2)));
        }

        public async Task<(bool, AccessorySettings)> GetSettings()
        {
            var data = await Read(AccessoryGatt.Settings);
            // A short answer is refused and leaves the cache as it was.
            if (data == null || data.Length < AccessorySettingsConfiguration.SettingsLength)
            {
                return (false, null);
            }

            // Stores the bytes and notifies the owner if they differ; the settings returned are
            // decoded from them.
            SetConfiguration(data);
            return (true, SettingsCache);
        }

        public async Task<Dictionary<byte[], string>> GetBondedDevices()
        {
            var data = await Read(AccessoryGatt.BondingList);
            var devices = new Dictionary<byte[], string>();
            // A failed or empty read answers an empty dictionary and leaves both caches unchanged.
            if (data == null || data.Length == 0)
            {
                return devices;
            }

            // The list starts with an entry count; each entry is a 6-byte address, a 1-byte name
            // length and that many UTF-8 name bytes. For 01, six address bytes, 03, 'A' 'B' 'C'
            // the result is one entry named ABC.
            var position = 1;
            // Stops at the count or when fewer than 7 bytes remain for the next header, so a
            // truncated list yields the entries read so far.
            for (var i = 0; i < data[0] && position + 7 <= data.Length; i++)
            {
                var address = data.AsSpan(position, 6).ToArray();
                var nameLength = data[position + 6];
                position += 7;
                // A name length running past the end is cut to the bytes left.
                var name = Encoding.UTF8.GetString(data, position, Math.Min(nameLength, data.Length - position));
                position += nameLength;
                devices[address] = name;
            }

            BondedDevicesCache = devices;
            BondingListCache = devices.Keys.ToList();
            return devices;
        }

        public async Task<(bool Success, bool AutomaticStreaming)> GetAutomaticStreaming()
        {
            var data = await Read(AccessoryGatt.AutomaticStreaming);
            // Any non-zero first byte means on; a failed or empty read gives (false, false).
            return data == null || data.Length == 0 ? (false, false) : (true, data[0] != 0);
        }

        #endregion

        #region Settings

        public async Task<(bool, bool)> SetDeviceName(string deviceName)
        {
            var result = await WriteSetting(bytes => AccessoryDeviceHelper.UpdateByteArray(bytes, AccessorySettingsConfiguration.DeviceNameReadStart, AccessorySettingsConfiguration.DeviceNameReadLength, deviceName));
            // Item1 is true also when the name was already set, so Name is refreshed then too.
            if (result.Item1)
            {
                // Takes the name back as decoded from the stored name field rather than the text
                // passed in.
                Name = SettingsCache.DeviceName;
                if (AdvertisementPackage != null)
                {
                    AdvertisementPackage.LocalName = Name;
                }

                // Needed although SetConfiguration already reported the change: that call came
                // while Name still held the old value, so AccessoryManager saved the old name, and
                // only this second call finds the difference against its saved names and raises
                // DeviceRenamed.
                Owner?.UpdateDevice(this);
            }

            return result;
        }

        public Task<(bool, bool)> SetStereoEnabled(bool enabled)
        {
            return WriteSetting(bytes => AccessoryDeviceHelper.UpdateByteArray(bytes, AccessorySettingsConfiguration.StreamModeReadStart, AccessorySettingsConfiguration.StreamModeReadLength, enabled));
        }

        public Task<(bool, bool)> SetEncryptionEnabled(bool enabled)
        {
            return WriteSetting(bytes => AccessoryDeviceHelper.UpdateByteArray(bytes, AccessorySettingsConfiguration.BigEncryptionEnabledReadStart, AccessorySettingsConfiguration.BigEncryptionEnabledReadLength, enabled));
        }

        public Task<(bool, bool)> SetVolume(int value)
        {
            // Clamped to 0 to 12: 15 is written as 12, -3 as 0.
            var volume = Math.Clamp(value, AccessorySettingsConfiguration.VolumeMinValue, AccessorySettingsConfiguration.VolumeMaxValue);
            return WriteSetting(bytes => AccessoryDeviceHelper.UpdateByteArray(bytes, AccessorySettingsConfiguration.VolumeReadStart, AccessorySettingsConfiguration.VolumeReadLength, (sbyte)volume));
        }

        public Task<(bool, bool)> SetSoundDelay(int value)
        {
            // Clamped to 0 to 500 only; the 10-step increment is not applied, so 123 stays 123 and
            // 505 becomes 500.
            var delay = Math.Clamp(value, AccessorySettingsConfiguration.DelayMinValue, AccessorySettingsConfiguration.DelayMaxValue);
            return WriteSetting(bytes => AccessoryDeviceHelper.UpdateByteArray(bytes, AccessorySettingsConfiguration.DelayReadStart, AccessorySettingsConfiguration.DelayReadLength, (ushort)delay));
        }

        public Task<(bool, bool)> SetBroadcastCode(string broadcastCode)
        {
            // Counted in UTF-8 bytes, null as 0; outside 4 to 16 bytes nothing is sent and (false,
            // false) comes back. Two letters are refused, ten bytes are accepted.
            var length = Encoding.UTF8.GetByteCount(broadcastCode ?? string.Empty);
            if (length < AccessorySettingsConfiguration.BroadcastCodeMinByteLength || length > AccessorySettingsConfiguration.BroadcastCodeMaxByteLength)
            {
                return Task.FromResult((false, false));
            }

            return WriteSetting(bytes => AccessoryDeviceHelper.UpdateByteArray(bytes, AccessorySettingsConfiguration.BroadcastCodeReadStart, AccessorySettingsConfiguration.BroadcastCodeReadLength, broadcastCode));
        }

        /// <summary>
        /// Changes a copy of the settings bytes and writes it to the accessory. Answers whether the
        /// write succeeded and whether the settings changed.
        /// </summary>
        private async Task<(bool, bool)> WriteSetting(Action<byte[]> change)
        {
            // A missing cache or one of another length is first replaced by a fresh read; if that
            // read fails nothing is written.
            if (ConfigurationCache == null || ConfigurationCache.Length != AccessorySettingsConfiguration.SettingsLength)
            {
                var (read, _) = await GetSettings();
                if (!read)
                {
                    return (false, false);
                }
            }

            // The change is made on a copy so the cache keeps the last confirmed bytes until the
            // accessory accepts the write.
            var bytes = (byte[])ConfigurationCache.Clone();
            change(bytes);
            // An unchanged result answers (true, false) without any Bluetooth traffic.
            if (bytes.SequenceEqual(ConfigurationCache))
            {
                return (true, false);
            }

            if (await Write(AccessoryGatt.Settings, bytes) != BLEStatusCode.OK)
            {
                return (false, false);
            }

            SetConfiguration(bytes);
            return (true, true);
        }

        private void SetConfiguration(byte[] bytes)
        {
            // A first set, with no cache yet, always counts as a change.
            var changed = ConfigurationCache == null || !ConfigurationCache.SequenceEqual(bytes);
            ConfigurationCache = bytes;
            if (changed)
            {
                Owner?.UpdateDevice(this);
            }
        }

        #endregion

        #region Firmware update

        public async Task<bool> StartFirmwareUpdate(BleProtocol bleProtocol, FirmwareUpdatePackageData firmwarePackage)
        {
            if (firmwarePackage == null || !firmwarePackage.IsRFUPackageDataValid())
            {
                return false;
            }

            // Starting again cancels an update still running; that run then leaves before its next
            // piece.
            _firmwareUpdateCancellation?.Cancel();
            var cancellation = _firmwareUpdateCancellation = new CancellationTokenSource();
            _firmwareUpdateWatch.Restart();
            var success = false;

            try
            {
                // The image is decoded before anything is sent; invalid Base64 throws out of this
                // method, with FirmwareUpdateCompleted still raised with false.
                var image = Convert.FromBase64String(firmwarePackage.FirmwareData.Data);
                // The certificate is sent only when the package holds a valid one; a failed
                // certificate write ends the update.
                if (firmwarePackage.IsPackageCertificateValid()
                    && await Write(AccessoryGatt.FwuCertificate, Convert.FromBase64String(firmwarePackage.Certificate)) != BLEStatusCode.OK)
                {
                    return false;
                }

                // Each piece is MTU minus 3 bytes, at least 20; without a device the assumed MTU
                // 23 gives 20. With an MTU of 185 a 1000-byte image goes in five pieces of 182 and
                // one of 90.
                var chunk = (int)Math.Max(20, (BleDevice?.MTU ?? 23) - 3);
                for (var offset = 0; offset < image.Length; offset += chunk)
                {
                    // Cancellation is checked only between pieces, so a write in progress finishes
                    // first.
                    cancellation.Token.ThrowIfCancellationRequested();
                    var part = image.AsSpan(offset, Math.Min(chunk, image.Length - offset)).ToArray();
                    if (await Write(AccessoryGatt.FwuImageData, part) != BLEStatusCode.OK)
                    {
                        return false;
                    }

                    // Progress is the fraction sent so far: 0.182 after the first 182 of 1000
                    // bytes.
                    FirmwareUpdateProgress?.Invoke(this, (float)(offset + part.Length) / image.Length);
                }

                // The apply command is sent only after every piece was written; success reflects
                // only this last write.
                success = await Write(AccessoryGatt.ControlPoint, new[] { AccessoryGatt.ApplyFirmwareCommand }) == BLEStatusCode.OK;
                return success;
            }
            catch (OperationCanceledException)
            {
                // A cancelled update tells the accessory to abort; the result of that write is not
                // checked.
                await Write(AccessoryGatt.ControlPoint, new[] { AccessoryGatt.AbortFirmwareCommand });
                return false;
            }
            finally
            {
                _firmwareUpdateWatch.Stop();
                // Cleared only if no newer update replaced the source meanwhile.
                if (_firmwareUpdateCancellation == cancellation)
                {
                    _firmwareUpdateCancellation = null;
                }

                // Raised on every exit from the try block, with false for any early return or
                // cancellation.
                FirmwareUpdateCompleted?.Invoke(this, success);
            }
        }

        public Task StopFirmwareUpdate()
        {
            // Only signals cancellation; the running StartFirmwareUpdate sends the abort and
            // raises the completion event.
            _firmwareUpdateCancellation?.Cancel();
            return Task.CompletedTask;
        }

        #endregion

        #region GATT

        private async Task<byte[]> Read(Guid characteristic)
        {
            // Null when the characteristic cannot be found or the read status is not OK; otherwise
            // the data the characteristic holds after the read.
            if (!await EnsureCharacteristic(characteristic))
            {
                return null;
            }

            var target = _characteristics[characteristic];
            return await target.Read() == BLEStatusCode.OK ? target.Data : null;
        }

        private async Task<BLEStatusCode> Write(Guid characteristic, byte[] data)
        {
            if (!await EnsureCharacteristic(characteristic))
            {
                return BLEStatusCode.Failed;
            }

            return await _characteristics[characteristic].Write(data, true);
        }

        private async Task<bool> EnsureCharacteristic(Guid characteristic)
        {
            if (_characteristics.ContainsKey(characteristic))
            {
                return true;
            }

            // An unknown characteristic triggers a full Connect with default arguments, which also
            // reconnects after a disconnect emptied the table; it fails if the accessory still
            // lacks that characteristic.
            return await Connect() && _characteristics.ContainsKey(characteristic);
        }

        private void RaiseCharacteristicChanged(IBLECharacteristics characteristic)
        {
            // Settings, FirmwareVersion, BondingList and AutomaticStreaming have no event of their
            // own.
            var handler = characteristic.UUID == AccessoryGatt.ControlPoint ? OnControlPointCharacteristicChanged
                : characteristic.UUID == AccessoryGatt.Status ? OnStatusCharacteristicChanged
                : characteristic.UUID == AccessoryGatt.FwuStatus ? OnFwuStatusEPCharacteristicChanged
                : characteristic.UUID == AccessoryGatt.FwuCertificate ? OnFwuCertCharacteristicChanged
                : characteristic.UUID == AccessoryGatt.FwuImageData ? OnFwuImageDataCharacteristicChanged
                : characteristic.UUID == AccessoryGatt.FwuPsm ? OnFwuPSMCharacteristicChanged
                : null;

            // A Settings notification updates the cache, and through it the owner, before any
            // handler runs.
            if (characteristic.UUID == AccessoryGatt.Settings && characteristic.Data != null)
            {
                SetConfiguration(characteristic.Data);
            }

            handler?.Invoke(characteristic);
        }

        private void BleDeviceStateChanged(IBLEDevice device)
        {
            if (device.State == BLEDeviceState.Disconnected)
            {
                // Emptying the table makes the next Read or Write reconnect and rediscover instead
                // of using characteristic objects of the old connection.
                _characteristics.Clear();
            }

            OnDeviceStateChanged?.Invoke(this, device.State);
        }

        #endregion
    }
}
