using System;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.BLE;

namespace CyveZo.App.Accessory.Scanning
{
    /// <summary>
    /// What an accessory advertises: its type, serial number, firmware version, battery level
    /// and whether it accepts a new bond. Read from the manufacturer data of its advertisement.
    /// </summary>
    public class AccessoryAdvertisementPackage
    {
        /// <summary>
        /// The company id the accessories advertise their manufacturer data under.
        /// </summary>
        public const ushort CompanyId = 0x0089;

        // Manufacturer data layout after the company id: type, flags, serial number (5 bytes),
        // firmware version (major, minor, build low, build high), battery level.
        private const int TypeOffset = 2;
        private const int FlagsOffset = 3;
        private const int SerialOffset = 4;
        private const int SerialLength = 5;
        private const int VersionOffset = SerialOffset + SerialLength;
        private const int BatteryOffset = VersionOffset + 4;
        private const int Length = BatteryOffset + 1;
        private const byte BondableFlag = 0x01;

        public AccessoryAdvertisementPackage()
        {
        }

        public AccessoryAdvertisementPackage(BLEAdvertisementPackage advertisementPackage)
        {
            if (advertisementPackage == null)
            {
                return;
            }

            LocalName = advertisementPackage.LocalName;
            AdvertisementFlags = advertisementPackage.AdvertisementFlags;

            var data = advertisementPackage.ManufacturerSpecificData;
            if (data == null || data.Length < Length || BitConverter.ToUInt16(data, 0) != CompanyId)
            {
                return;
            }

            AccessoryType = Enum.IsDefined(typeof(AccessoryType), (int)data[TypeOffset]) ? (AccessoryType)data[TypeOffset] : AccessoryType.Unknown;
            IsBondable = (data[FlagsOffset] & BondableFlag) != 0;
            Serialnumber = data.AsSpan(SerialOffset, SerialLength).ToArray();
            AccessoryFirmwareVersion = new Version(data[VersionOffset], data[VersionOffset + 1], data[VersionOffset + 2] | (data[VersionOffset + 3] << 8));
            BatteryLevel = data[BatteryOffset];
        }

        /// <summary>
        /// True when the advertisement carried accessory data.
        /// </summary>
        public bool IsAccessory => Serialnumber != null;

        public string LocalName { get; set; }

        public BLEAdvertisementFlags AdvertisementFlags { get; set; }

        public AccessoryType AccessoryType { get; set; } = AccessoryType.NotSet;

        public byte[] Serialnumber { get; set; }

        public Version AccessoryFirmwareVersion { get; set; }

        public int BatteryLevel { get; set; }

        public bool IsBondable { get; set; }
    }
}
