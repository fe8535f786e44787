/*
 * Declares what the app sees of an accessory: cached state, events for the accessory's
 * notifications and firmware update, and calls that connect, bond, read and change settings.
 * AccessoryDevice implements it and AccessoryManager stores it; each setting call answers two
 * flags, whether the write worked and whether anything changed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.Accessory.DataModels;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Scanning;
using CyveZo.App.BLE;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;

namespace CyveZo.App.Accessory.Device
{
    /// <summary>
    /// An accessory (streamer, remote control, microphone ...) the user paired: what is known of it
    /// and the calls that read and change its settings over Bluetooth.
    /// </summary>
    public interface IAccessoryDevice
    {
        bool IsDemoDevice { get; }

        AccessoryType AccessoryType { get; }

        /// <summary>
        /// Null when no Bluetooth device is attached, as for a demo accessory.
        /// </summary>
        BLEDeviceState? DeviceState { get; }

        string Name { get; }

        Guid UUID { get; }

        AccessoryAdvertisementPackage AdvertisementPackage { get; }

        /// <summary>
        /// True when the accessory is reachable over Bluetooth.
        /// </summary>
        bool IsKnown { get; }

        /// <summary>
        /// The settings bytes last read from or written to the accessory.
        /// </summary>
        byte[] ConfigurationCache { get; }

        AccessorySettings SettingsCache { get; }

        /// <summary>
        /// The same addresses as the keys of BondedDevicesCache, in the order read.
        /// </summary>
        List<byte[]> BondingListCache { get; }

        Dictionary<byte[], string> BondedDevicesCache { get; }

        bool? HasBattery { get; }

        TimeSpan FirmwareUpdateElapsedTime { get; }

        BLEBondState BondState { get; }

        /// <summary>
        /// Raised from the matching characteristic's notifications, once Connect has discovered it.
        /// </summary>
        event CharacteristicChanged OnControlPointCharacteristicChanged;

        event CharacteristicChanged OnStatusCharacteristicChanged;

        event CharacteristicChanged OnFwuStatusEPCharacteristicChanged;

        event CharacteristicChanged OnFwuCertCharacteristicChanged;

        event CharacteristicChanged OnFwuImageDataCharacteristicChanged;

        event CharacteristicChanged OnFwuPSMCharacteristicChanged;

        event EventHandler<BLEDeviceState> OnDeviceStateChanged;

        /// <summary>
        /// Raised with the outcome at the end of every StartFirmwareUpdate call whose package
        /// passed validation.
        /// </summary>
        event EventHandler<bool> FirmwareUpdateCompleted;

        /// <summary>
        /// Fraction from 0 to 1 of the image sent.
        /// </summary>
        event EventHandler<float> FirmwareUpdateProgress;

        Task<BLEBondState> CreateBond();

        Task<BLEBondState> TryCreateBond(TimeSpan connectionTimeout);

        Task<(bool Success, Version Version)> GetFirmwareVersion();

        void UpdateAdvertisementPackageData(AccessoryAdvertisementPackage newAdvertisementPackage);

        Task<Dictionary<byte[], string>> GetBondedDevices();

        Task<(bool Success, bool AutomaticStreaming)> GetAutomaticStreaming();

        /// <summary>
        /// Refuses codes outside 4 to 16 UTF-8 bytes without sending anything.
        /// </summary>
        Task<(bool, bool)> SetBroadcastCode(string broadcastCode);

        Task<bool> StartFirmwareUpdate(BleProtocol bleProtocol, FirmwareUpdatePackageData firmwarePackage);

        Task StopFirmwareUpdate();

        /// <summary>
        /// Without a timeout -1 is passed on; the flag limits discovery to FirmwareVersion and
        /// Status.
        /// </summary>
        Task<bool> Connect(int? timeout = null, bool onlyDiscoverUnEncryptedCharacteristics = false);

        Task<bool> Disconnect();

        Task<(bool, bool)> SetDeviceName(string deviceName);

        Task<(bool, bool)> SetStereoEnabled(bool enabled);

        Task<(bool, bool)> SetEncryptionEnabled(bool enabled);

        Task<(bool, bool)> SetVolume(int value);

        Task<(bool, bool)> SetSoundDelay(int value);

        Task<(bool, AccessorySettings)> GetSettings();
    }
}
