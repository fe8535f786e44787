using System;

namespace CyveZo.App.Accessory.Model.Package
{
    /// <summary>
    /// The manufacturer data an accessory puts in its advertisement: after the company id, its
    /// type, flags, serial number (5 bytes), firmware version (major, minor, build as 2 bytes
    /// little endian) and battery level.
    /// </summary>
    public class AccessoryManufacturerData
    {
        /// <summary>
        /// The company id the accessories advertise their manufacturer data under.
        /// </summary>
        public const ushort CompanyId = 0x0089;

        private const int TypeOffset = 2;
        private const int FlagsOffset = 3;
        private const int SerialOffset = 4;
        private const int SerialLength = 5;
        private const int VersionOffset = SerialOffset + SerialLength;
        private const int BatteryOffset = VersionOffset + 4;
        private const int Length = BatteryOffset + 1;
        private const byte BondableFlag = 0x01;

        private AccessoryManufacturerData()
        {
        }

        public byte AccessoryType { get; private set; }

        public bool IsBondable { get; private set; }

        public byte[] Serialnumber { get; private set; }

        public Version FirmwareVersion { get; private set; }

        public int BatteryLevel { get; private set; }

        /// <summary>
        /// The accessory data in the manufacturer data, or null when it holds none.
        /// </summary>
        public static AccessoryManufacturerData Parse(byte[] data)
        {
            if (data == null || data.Length < Length || BitConverter.ToUInt16(data, 0) != CompanyId)
            {
                return null;
            }

            return new AccessoryManufacturerData
            {
                AccessoryType = data[TypeOffset],
                IsBondable = (data[FlagsOffset] & BondableFlag) != 0,
                Serialnumber = data.AsSpan(SerialOffset, SerialLength).ToArray(),
                FirmwareVersion = new Version(data[VersionOffset], data[VersionOffset + 1], data[VersionOffset + 2] | (data[VersionOffset + 3] << 8)),
                BatteryLevel = data[BatteryOffset],
            };
        }
    }
}
