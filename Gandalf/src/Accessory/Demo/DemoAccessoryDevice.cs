using CyveZo.App.Accessory.DataModels;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.BLE;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Gandalf.Accessory.Demo
{
	public class DemoAccessoryDevice : IAccessoryDevice, IDisposable
	{
		/// <summary>
		/// Null when the name-based constructor is used; the setters' UpdateDevice calls then do
		/// nothing, and no rename subscription is made.
		/// </summary>
		private readonly IAccessoryManager _owner;
		private string _name;
		private byte[] _configurationCache;
		private IBLEDevice _bleDevice;


        internal static readonly ILogger Logger = LogProvider.LogManager.GetLogger<DemoAccessoryDevice>();

		public bool IsDemoDevice => true;

		public CyveZo.App.Accessory.Enums.AccessoryType AccessoryType => this.AdvertisementPackage?.AccessoryType ?? CyveZo.App.Accessory.Enums.AccessoryType.NotSet;

        public BLEDeviceState? DeviceState => this.BleDevice?.State;

		/// <summary>
		/// A null value is ignored. The first non-null value is only stored. A later, different
		/// value is also written into AdvertisementPackage.LocalName and reported to the owner, but
		/// only if a package exists.
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
			private set
			{
				if (value == null)
				{
					return;
				}
				if (_name == null)
				{
					_name = value;
					return;
				}
				else
				{
					if (_name == value)
					{
						return;
					}
					_name = value;
				}

				// An unchanged name has already returned, so only a real rename reaches this
				// point.
				if (this.AdvertisementPackage != null)
				{
					this.AdvertisementPackage.LocalName = value;
					_owner?.UpdateDevice(this);
				}
			}
		}

		public Guid UUID { get; private set; }

		public CyveZo.App.Accessory.Scanning.AccessoryAdvertisementPackage AdvertisementPackage { get; private set; }

		/// <summary>
		/// Reading BleDevice creates a DemoBleDevice when none is set, so this is always true.
		/// </summary>
		public bool IsKnown => this.BleDevice != null;

		/// <summary>
		/// A null value is ignored, and the first value is stored without notifying the owner.
		/// Later values are compared by content, so assigning the same array after mutating it in
		/// place would compare equal and never reach UpdateDevice. The Set* methods therefore build
		/// a fresh array each time.
		/// </summary>
		public byte[] ConfigurationCache
		{
			get
			{
				return _configurationCache;
			}
			private set
			{
				if (value == null)
				{
					return;
				}
				if (_configurationCache == null)
				{
					_configurationCache = value;
					return;
				}
				else
				{
					if (Enumerable.SequenceEqual(_configurationCache, value))
					{
						return;
					}
					_configurationCache = value;
				}

				_owner?.UpdateDevice(this);
			}
		}

		/// <summary>
		/// Parses ConfigurationCache again on every read; nothing is cached here.
		/// </summary>
		public AccessorySettings SettingsCache
		{
			get { return AccessoryDeviceHelper.GetAccessorySettings(this.ConfigurationCache); }
		}

		public System.Collections.Generic.List<byte[]> BondingListCache { get; private set; }

		public System.Collections.Generic.Dictionary<byte[], string> BondedDevicesCache { get; private set; }

        public bool? HasBattery => null;

		public TimeSpan FirmwareUpdateElapsedTime { get; } = TimeSpan.Zero;

		/// <summary>
		/// LoadDevice runs before the rename subscription, and both use the owner, so the owner
		/// must not be null and must already store a device with this UUID.
		/// </summary>
		protected internal DemoAccessoryDevice(IAccessoryManager owner, Guid uuid)
		{
			_owner = owner;

			LoadDevice(uuid);

            _owner.DeviceRenamed += OnDeviceRenamed;
		}

		private void LoadDevice(Guid uuid)
		{
			// Copies state from the owner's stored device; a lookup that finds nothing would fail
			// on the next line.
			var accessoryDevice = _owner.GetDevice(uuid);

			this.Name = accessoryDevice.Name;
			this.UUID = accessoryDevice.UUID;
			this.ConfigurationCache = accessoryDevice.ConfigurationCache;

			this.AdvertisementPackage = accessoryDevice.AdvertisementPackage;

            // Always replaces the BLE device with a new one named after the freshly loaded Name.
            this.BleDevice = new DemoBleDevice(Name, uuid);
		}

        /// <summary>
        /// Ignores events for other UUIDs and renames that leave the name unchanged. Otherwise it
        /// reloads from the owner, and the Name setter then pushes the new name into the
        /// advertisement package and back to the owner.
        /// </summary>
        private void OnDeviceRenamed(object sender, IAccessoryDevice e)
        {
            if (e.UUID != this.UUID) return;
            if (e.Name == this.Name) return;

            LoadDevice(e.UUID);
        }

        protected internal DemoAccessoryDevice(string name, Guid uuid, CyveZo.App.Accessory.Enums.AccessoryType accessoryType)
        {
            this.Name = name;
            this.UUID = uuid;
            
            // A synthetic package holding only the firmware version and type; the other
            // advertisement fields keep their defaults.
            this.AdvertisementPackage = new CyveZo.App.Accessory.Scanning.AccessoryAdvertisementPackage(new BLEAdvertisementPackage())
            {
                AccessoryFirmwareVersion = new Version("0.0.0.123456789"),
                AccessoryType = accessoryType
            };

            this.BleDevice = new DemoBleDevice(name, uuid);
        }

		public async Task<BLEBondState> CreateBond()
		{
			return await this.BleDevice.CreateBond();
		}

        /// <summary>
        /// The timeout is not used; this behaves exactly like CreateBond.
        /// </summary>
        public Task<BLEBondState> TryCreateBond(TimeSpan connectionTimeout)
        {
            return this.CreateBond();
        }

        internal IBLEDevice BleDevice
        {
            // Lazily creates a DemoBleDevice from the current Name and UUID, so this getter never
            // returns null.
            get => _bleDevice ?? (_bleDevice = new DemoBleDevice(Name, UUID));
            private set => _bleDevice = value;
        }

		public BLEBondState BondState => this.BleDevice.BondedState;

        public Task<(bool Success, Version Version)> GetFirmwareVersion()
        {
            // Always reports success, with whatever version the current advertisement package
            // carries.
            return Task.FromResult((true, AdvertisementPackage.AccessoryFirmwareVersion));
        }

		public void UpdateAdvertisementPackageData(CyveZo.App.Accessory.Scanning.AccessoryAdvertisementPackage newAdvertisementPackage)
		{
			this.AdvertisementPackage = newAdvertisementPackage;
		}

		public Task<System.Collections.Generic.Dictionary<byte[], string>> GetBondedDevices()
		{
            return Task.FromResult(new System.Collections.Generic.Dictionary<byte[], string>());
		}

		public Task<(bool Success, bool AutomaticStreaming)> GetAutomaticStreaming()
		{
            return Task.FromResult((true, false));
		}

		public Task<(bool, bool)> SetBroadcastCode(string broadcastCode)
		{
            return Task.FromResult((true, true));
		}

        /// <summary>
        /// Occurs when the control point status characteristic changed.
        /// </summary>
        public event CharacteristicChanged OnControlPointCharacteristicChanged;

        /// <summary>
        /// Occurs when the status characteristic changed.
        /// </summary>
        public event CharacteristicChanged OnStatusCharacteristicChanged;

        /// <summary>
        /// Occurs when the fwu status characteristic changed.
        /// </summary>
        public event CharacteristicChanged OnFwuStatusEPCharacteristicChanged;

        /// <summary>
        /// Occurs when the fwu certificate characteristic changed.
        /// </summary>
        public event CharacteristicChanged OnFwuCertCharacteristicChanged;

        /// <summary>
        /// Occurs when the fwu image data characteristic has changed.
        /// </summary>
        public event CharacteristicChanged OnFwuImageDataCharacteristicChanged;

        /// <summary>
        /// Occurs when the fwu psm characterestic changed.
        /// </summary>
        public event CharacteristicChanged OnFwuPSMCharacteristicChanged;

        /// <summary>
        /// Occurs when the device state changes.
        /// </summary>
        public event EventHandler<BLEDeviceState> OnDeviceStateChanged;

		/// <summary>
		/// Waits 100 ms and reports success whatever protocol and package are passed.
		/// </summary>
		public async Task<bool> StartFirmwareUpdate(CyveZo.App.Accessory.Enums.BleProtocol bleProtocol, CyveZo.XPlatform.CommonDataFormatAPI.Models.FirmwareUpdatePackageData firmwarePackage)
		{
            await Task.Delay(100);
            return true;
		}

		public Task StopFirmwareUpdate()
		{
            return Task.CompletedTask;
		}

        /// <summary>
        /// Occurs when firmware update has completed.
        /// </summary>
        public event EventHandler<bool> FirmwareUpdateCompleted;

        /// <summary>
        /// Occurs when firmware update progress.
        /// </summary>
        public event EventHandler<float> FirmwareUpdateProgress;

		/// <summary>
		/// Waits 100 ms and reports success; the timeout and discovery flag are not used.
		/// </summary>
		public async Task<bool> Connect(int? timeout = null, bool onlyDiscoverUnEncryptedCharacteristics = false)
		{
            await Task.Delay(100);
            return true;
		}

		public Task<bool> Disconnect()
		{
			return Task.FromResult(true);
		}

		/// <summary>
		/// Truncates the name to the maximum byte length before writing it, so the cached bytes,
		/// Name and LocalName all hold the truncated text.
		/// </summary>
		public async Task<(bool, bool)> SetDeviceName(string deviceName)
		{
            await Task.Delay(700);

			string truncatedDeviceName = deviceName.TruncateToByteSize(AccessorySettingsConfiguration.DeviceNameMaxByteLength);

			byte[] settingsBytes = new byte[AccessorySettingsConfiguration.SettingsLength];
			// Assumes the cache is already filled, for example by GetSettings loading defaults. A
			// null cache, or one longer than SettingsLength, makes CopyTo throw.
			this.ConfigurationCache.CopyTo(settingsBytes, 0);
			AccessoryDeviceHelper.UpdateByteArray(settingsBytes, AccessorySettingsConfiguration.DeviceNameReadStart, AccessorySettingsConfiguration.DeviceNameReadLength, truncatedDeviceName);

			// A new array, so the content comparison in the setter sees the change and notifies
			// the owner.
			this.ConfigurationCache = settingsBytes;

			// Set after the cache, so a changed name leads to a second UpdateDevice call.
			this.Name = truncatedDeviceName;

            return (true, true);
		}

		public async Task<(bool, bool)> SetStereoEnabled(bool enabled)
		{
            await Task.Delay(700);

			byte[] settingsBytes = new byte[AccessorySettingsConfiguration.SettingsLength];
			this.ConfigurationCache.CopyTo(settingsBytes, 0);
			AccessoryDeviceHelper.UpdateByteArray(settingsBytes, AccessorySettingsConfiguration.StreamModeReadStart, AccessorySettingsConfiguration.StreamModeReadLength, enabled);

			this.ConfigurationCache = settingsBytes;

            return (true, true);
		}

		public async Task<(bool, bool)> SetEncryptionEnabled(bool enabled)
		{
            await Task.Delay(700);

			byte[] settingsBytes = new byte[AccessorySettingsConfiguration.SettingsLength];
            this.ConfigurationCache.CopyTo(settingsBytes, 0);
            AccessoryDeviceHelper.UpdateByteArray(settingsBytes, AccessorySettingsConfiguration.BigEncryptionEnabledReadStart, AccessorySettingsConfiguration.BigEncryptionEnabledReadLength, enabled);

            this.ConfigurationCache = settingsBytes;

            return (true, true);
		}

		public async Task<(bool, bool)> SetVolume(int value)
		{
            await Task.Delay(700);

			byte[] settingsBytes = new byte[AccessorySettingsConfiguration.SettingsLength];
			this.ConfigurationCache.CopyTo(settingsBytes, 0);
			// The cast wraps values outside -128..127; for example, 200 is stored as -56.
			AccessoryDeviceHelper.UpdateByteArray(settingsBytes, AccessorySettingsConfiguration.VolumeReadStart, AccessorySettingsConfiguration.VolumeReadLength, (sbyte)value);

            this.ConfigurationCache = settingsBytes;

            return (true, true);
		}

		public async Task<(bool, bool)> SetSoundDelay(int value)
		{
            await Task.Delay(700);

			byte[] settingsBytes = new byte[AccessorySettingsConfiguration.SettingsLength];
			this.ConfigurationCache.CopyTo(settingsBytes, 0);
			// The cast wraps negative values; for example, -1 is stored as 65535.
			AccessoryDeviceHelper.UpdateByteArray(settingsBytes, AccessorySettingsConfiguration.DelayReadStart, AccessorySettingsConfiguration.DelayReadLength, (ushort)value);

            this.ConfigurationCache = settingsBytes;

            return (true, true);
		}

		public async Task<(bool, AccessorySettings)> GetSettings()
		{
            await Task.Delay(700);

			// Missing or wrongly sized bytes are replaced by defaults before parsing, which also
			// prepares the cache for the Set* methods.
			if (this.ConfigurationCache == null || this.ConfigurationCache.Length != AccessorySettingsConfiguration.SettingsLength)
			{
				this.LoadDefaultSettings();
			}

			var settings = AccessoryDeviceHelper.GetAccessorySettings(this.ConfigurationCache);
            return (true, settings);
		}

		/// <summary>
		/// Builds a full settings block: stream mode and encryption on, the current Name, volume 6
		/// and delay 0. Assigning it notifies the owner only if a cache already existed.
		/// </summary>
		private void LoadDefaultSettings()
		{
			string truncatedDeviceName = this.Name;

			byte[] settingsBytes = new byte[AccessorySettingsConfiguration.SettingsLength];

			AccessoryDeviceHelper.UpdateByteArray(settingsBytes, AccessorySettingsConfiguration.StreamModeReadStart, AccessorySettingsConfiguration.StreamModeReadLength, true);
			AccessoryDeviceHelper.UpdateByteArray(settingsBytes, AccessorySettingsConfiguration.BigEncryptionEnabledReadStart, AccessorySettingsConfiguration.BigEncryptionEnabledReadLength, true);
			AccessoryDeviceHelper.UpdateByteArray(settingsBytes, AccessorySettingsConfiguration.DeviceNameReadStart, AccessorySettingsConfiguration.DeviceNameReadLength, truncatedDeviceName);
			AccessoryDeviceHelper.UpdateByteArray(settingsBytes, AccessorySettingsConfiguration.VolumeReadStart, AccessorySettingsConfiguration.VolumeReadLength, (sbyte)6);
			AccessoryDeviceHelper.UpdateByteArray(settingsBytes, AccessorySettingsConfiguration.DelayReadStart, AccessorySettingsConfiguration.DelayReadLength, (ushort)0);

			this.ConfigurationCache = settingsBytes;
		}


        /// <summary>
        /// Only the owner-based constructor subscribes, and this removes that handler.
        /// </summary>
        public void Dispose()
        {
            if (_owner != null)
            {
                _owner.DeviceRenamed -= OnDeviceRenamed;
            }
        }
	}
}
