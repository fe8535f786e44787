/*
 * Holds the user's accessories in memory and mirrors them as JSON in a user setting, saved and
 * flushed on each change. Construction loads them as AccessoryDevice objects without Bluetooth,
 * and a background task then attaches Bluetooth devices to the real ones. Devices report their own
 * changes back through UpdateDevice, which copies or compares them against the stored entry and
 * raises DeviceRenamed. All list access goes through one lock, and events are raised after it is
 * released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Scanning;
using CyveZo.App.BLE;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using Newtonsoft.Json;
using Persistence;

namespace CyveZo.App.Accessory.Managers
{
    /// <summary>
    /// Keeps the accessories the user paired, in the user settings, so they are known again on
    /// the next start.
    /// </summary>
    public class AccessoryManager : IAccessoryManager
    {
        /// <summary>
        /// Key of the user setting holding the JSON list; changing it loses the saved accessories.
        /// </summary>
        internal const string StoredDevicesSetting = "settings.accessories.storedDevices";

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AccessoryManager>();

        /// <summary>
        /// Guards _devices and Save; Load touches the list without it, which only the constructor
        /// calls.
        /// </summary>
        private readonly object _lock = new object();
        private readonly IPersistenceManager _persistenceManager;
        private readonly List<AccessoryDevice> _devices = new List<AccessoryDevice>();

        public AccessoryManager(IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager;
            Load();
            // Not awaited: the constructor returns with devices that have no Bluetooth device yet,
            // and failures are only logged inside the task.
            _ = AttachBluetoothDevicesAsync();
        }

        public event EventHandler<IAccessoryDevice> DeviceRenamed;

        public event EventHandler<Guid> DeviceDeleted;

        public IList<IAccessoryDevice> StoredDevices()
        {
            lock (_lock)
            {
                // A copy, so callers can enumerate it while the list changes.
                return _devices.Cast<IAccessoryDevice>().ToList();
            }
        }

        public IAccessoryDevice GetDevice(Guid uuid)
        {
            lock (_lock)
            {
                return _devices.FirstOrDefault(d => d.UUID == uuid);
            }
        }

        public void AddDevice(IAccessoryDevice accessoryDevice)
        {
            if (accessoryDevice == null)
            {
                throw new ArgumentNullException(nameof(accessoryDevice));
            }

            // Another implementation is copied into a new AccessoryDevice that keeps its settings
            // bytes but has no Bluetooth device, and since Bluetooth devices are attached only at
            // construction it stays without one; an AccessoryDevice is stored as it is.
            var device = accessoryDevice as AccessoryDevice ?? new AccessoryDevice(this, accessoryDevice.UUID, accessoryDevice.Name, accessoryDevice.AdvertisementPackage, accessoryDevice.IsDemoDevice)
            {
                ConfigurationCache = accessoryDevice.ConfigurationCache,
            };
            device.Owner = this;

            lock (_lock)
            {
                // An entry with the same id is replaced, never duplicated.
                _devices.RemoveAll(d => d.UUID == device.UUID);
                _devices.Add(device);
                Save();
            }
        }

        /// <summary>
        /// Takes the name, advertisement and settings of the device into the stored accessory with
        /// its id, and raises DeviceRenamed with the device given when the name changed.
        /// </summary>
        public void UpdateDevice(IAccessoryDevice accessoryDevice)
        {
            if (accessoryDevice == null)
            {
                throw new ArgumentNullException(nameof(accessoryDevice));
            }

            AccessoryDevice stored;
            bool renamed;
            lock (_lock)
            {
                stored = _devices.FirstOrDefault(d => d.UUID == accessoryDevice.UUID);
                // Unknown ids are logged and ignored, not added.
                if (stored == null)
                {
                    Logger.Warn("Accessory {0} is not stored and cannot be updated", accessoryDevice.UUID);
                    return;
                }

                renamed = stored.Name != accessoryDevice.Name;
                // A different object with the same id has its name, advertisement and settings
                // copied into the stored one; a null advertisement or cache keeps the stored
                // value.
                if (!ReferenceEquals(stored, accessoryDevice))
                {
                    stored.Name = accessoryDevice.Name;
                    if (accessoryDevice.AdvertisementPackage != null)
                    {
                        stored.UpdateAdvertisementPackageData(accessoryDevice.AdvertisementPackage);
                    }

                    if (accessoryDevice.ConfigurationCache != null)
                    {
                        stored.ConfigurationCache = accessoryDevice.ConfigurationCache;
                    }
                }
                else
                {
                    // When the stored device reports itself its name was already changed in place,
                    // so the rename is found against the names saved last. Two calls after one
                    // rename raise the event only on the first, because Save then records the new
                    // name.
                    renamed = stored.Name != _storedNames.GetValueOrDefault(stored.UUID);
                }

                Save();
            }

            if (renamed)
            {
                // Raised after the lock is released, with the object the caller passed.
                DeviceRenamed?.Invoke(this, accessoryDevice);
            }
        }

        /// <summary>
        /// Forgets the accessory. A real accessory (not a demo one) is disconnected first.
        /// </summary>
        public void DeleteDevice(Guid uuid, bool isDemoDevice)
        {
            AccessoryDevice removed;
            lock (_lock)
            {
                removed = _devices.FirstOrDefault(d => d.UUID == uuid);
                if (removed == null)
                {
                    return;
                }

                _devices.Remove(removed);
                Save();
            }

            // The disconnect is not awaited and a fault is only logged; DeviceDeleted follows at
            // once, also for demo accessories.
            if (!isDemoDevice && removed.IsKnown)
            {
                removed.Disconnect().ContinueWith(t => Logger.Error(t.Exception, "Failed to disconnect the deleted accessory {0}", uuid), TaskContinuationOptions.OnlyOnFaulted);
            }

            DeviceDeleted?.Invoke(this, uuid);
        }

        #region Storage

        // The names as last saved, to tell a rename made on the stored device itself.
        private readonly Dictionary<Guid, string> _storedNames = new Dictionary<Guid, string>();

        /// <summary>
        /// Shape of each entry in the saved JSON; its property names are the JSON keys, and
        /// Json.NET stores the byte arrays as Base64 text.
        /// </summary>
        private class StoredAccessory
        {
            public Guid UUID { get; set; }
            public string Name { get; set; }
            public bool IsDemoDevice { get; set; }
            public AccessoryType AccessoryType { get; set; }
            public byte[] Serialnumber { get; set; }
            /// <summary>
            /// Saved as text and parsed back with Version.TryParse; an unreadable value gives no
            /// version.
            /// </summary>
            public string FirmwareVersion { get; set; }
            public int BatteryLevel { get; set; }
            public bool IsBondable { get; set; }
            public byte[] ConfigurationCache { get; set; }
        }

        private void Load()
        {
            // A missing or empty setting leaves the list empty; malformed JSON throws out of the
            // constructor.
            var json = _persistenceManager?.GetUserSettingAsString(StoredDevicesSetting);
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            foreach (var stored in JsonConvert.DeserializeObject<List<StoredAccessory>>(json) ?? new List<StoredAccessory>())
            {
                // The advertisement is rebuilt from saved values, so type, battery and version are
                // known before the accessory is seen again.
                var advertisement = new AccessoryAdvertisementPackage
                {
                    LocalName = stored.Name,
                    AccessoryType = stored.AccessoryType,
                    Serialnumber = stored.Serialnumber,
                    AccessoryFirmwareVersion = Version.TryParse(stored.FirmwareVersion, out var version) ? version : null,
                    BatteryLevel = stored.BatteryLevel,
                    IsBondable = stored.IsBondable,
                };

                // The initializer runs after the constructor, so a demo accessory's default
                // settings are replaced by the saved bytes, even when those are null.
                var device = new AccessoryDevice(this, stored.UUID, stored.Name, advertisement, stored.IsDemoDevice)
                {
                    ConfigurationCache = stored.ConfigurationCache,
                };

                _devices.Add(device);
                // Seeds the saved names so the first rename of a loaded device is detected.
                _storedNames[device.UUID] = device.Name;
            }
        }

        /// <summary>
        /// Gives the stored accessories (not the demo ones) their Bluetooth device again, once the
        /// Bluetooth manager is there.
        /// </summary>
        private async Task AttachBluetoothDevicesAsync()
        {
            try
            {
                // Without a Bluetooth manager installed the stored accessories stay without
                // Bluetooth.
                if (!Singleton.ManagerTypesInstalled.Contains(typeof(IBLEManager)))
                {
                    return;
                }

                var bleManager = await Singleton.Get<IBLEManager>();
                lock (_lock)
                {
                    // Demo accessories and ones already given a device are skipped, so a device
                    // added meanwhile keeps its own link.
                    foreach (var device in _devices.Where(d => !d.IsDemoDevice && d.BleDevice == null))
                    {
                        device.BleDevice = bleManager.CreateDevice(device.UUID);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to attach the stored accessories to their Bluetooth devices.");
            }
        }

        private void Save()
        {
            // Rebuilt from the list on every save, even with no persistence manager, because
            // UpdateDevice compares against it.
            _storedNames.Clear();
            foreach (var device in _devices)
            {
                _storedNames[device.UUID] = device.Name;
            }

            if (_persistenceManager == null)
            {
                return;
            }

            // Without an advertisement the battery is saved as 0 and the device as not bondable.
            var stored = _devices.Select(d => new StoredAccessory
            {
                UUID = d.UUID,
                Name = d.Name,
                IsDemoDevice = d.IsDemoDevice,
                AccessoryType = d.AccessoryType,
                Serialnumber = d.AdvertisementPackage?.Serialnumber,
                FirmwareVersion = d.AdvertisementPackage?.AccessoryFirmwareVersion?.ToString(),
                BatteryLevel = d.AdvertisementPackage?.BatteryLevel ?? 0,
                IsBondable = d.AdvertisementPackage?.IsBondable ?? false,
                ConfigurationCache = d.ConfigurationCache,
            }).ToList();

            _persistenceManager.SetUserSetting(StoredDevicesSetting, JsonConvert.SerializeObject(stored));
            // Flushed on every save, not only set.
            _persistenceManager.FlushUserSettings();
        }

        #endregion
    }
}
