using System;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Model.Package;
using CyveZo.App.BLE;

namespace CyveZo.App.Accessory.Scanning
{
    /// <summary>
    /// What an accessory advertises: its type, serial number, firmware version, battery level
    /// and whether it accepts a new bond. Read from the manufacturer data of its advertisement,
    /// whose other parts (local name, services) it keeps.
    /// </summary>
    public class AccessoryAdvertisementPackage : BLEAdvertisementPackage
    {
        public AccessoryAdvertisementPackage()
        {
        }

        public AccessoryAdvertisementPackage(BLEAdvertisementPackage advertisementPackage)
        {
            if (advertisementPackage == null)
            {
                return;
            }

            SetAdvertisementPackage(advertisementPackage.RawData, advertisementPackage.PackageType);
            LocalName = advertisementPackage.LocalName;
            AdvertisementFlags = advertisementPackage.AdvertisementFlags;
            ManufacturerSpecificData = advertisementPackage.ManufacturerSpecificData;

            var data = AccessoryManufacturerData.Parse(advertisementPackage.ManufacturerSpecificData);
            if (data == null)
            {
                return;
            }

            AccessoryType = Enum.IsDefined(typeof(AccessoryType), (int)data.AccessoryType) ? (AccessoryType)data.AccessoryType : AccessoryType.Unknown;
            IsBondable = data.IsBondable;
            Serialnumber = data.Serialnumber;
            AccessoryFirmwareVersion = data.FirmwareVersion;
            BatteryLevel = data.BatteryLevel;
        }

        /// <summary>
        /// True when the advertisement carried accessory data.
        /// </summary>
        public bool IsAccessory => Serialnumber != null;

        public AccessoryType AccessoryType { get; set; } = AccessoryType.NotSet;

        public byte[] Serialnumber { get; set; }

        public Version AccessoryFirmwareVersion { get; set; }

        public int BatteryLevel { get; set; }

        public bool IsBondable { get; set; }
    }
}
