using System;
using System.Collections.Generic;
using System.Text;

namespace CyveZo.App.BLE
{
    /// <summary>
    /// One device's advertisement, split into its AD structures (length, type, data): the local
    /// name, the advertised service UUIDs, service data and manufacturer specific data.
    /// </summary>
    public class BLEAdvertisementPackage
    {
        private const byte TypeIncomplete16 = 0x02;
        private const byte TypeComplete16 = 0x03;
        private const byte TypeIncomplete128 = 0x06;
        private const byte TypeComplete128 = 0x07;
        private const byte TypeShortName = 0x08;
        private const byte TypeCompleteName = 0x09;
        private const byte TypeTxPower = 0x0A;
        private const byte TypeServiceData16 = 0x16;
        private const byte TypeBigInfo = 0x2C;
        private const byte TypeManufacturerData = 0xFF;

        public byte[] RawData { get; private set; } = new byte[0];

        public PackageType PackageType { get; private set; }

        public BLEAdvertisementFlags AdvertisementFlags { get; set; }

        public string LocalName { get; set; }

        public int? TxPowerLevel { get; private set; }

        public List<Guid> ServiceUUIDs { get; } = new List<Guid>();

        public Dictionary<Guid, byte[]> ServiceData { get; } = new Dictionary<Guid, byte[]>();

        /// <summary>
        /// What a broadcast's isochronous group announces (BIGInfo) for receivers to sync to it and,
        /// when it is encrypted, to check a broadcast code against.
        /// </summary>
        public byte[] BigInfo { get; private set; }

        /// <summary>
        /// The manufacturer specific data with its two-byte company identifier first.
        /// </summary>
        public byte[] ManufacturerSpecificData { get; set; }

        /// <summary>
        /// Reads a scan record. Values the record holds replace those read before, so a scan
        /// response adds to its advertisement.
        /// </summary>
        public void SetAdvertisementPackage(byte[] scanRecord, PackageType packageType)
        {
            RawData = scanRecord ?? new byte[0];
            PackageType = packageType;

            int index = 0;
            while (index < RawData.Length)
            {
                int length = RawData[index];
                if (length == 0 || index + length >= RawData.Length)
                    break;

                byte type = RawData[index + 1];
                var data = new byte[length - 1];
                Array.Copy(RawData, index + 2, data, 0, length - 1);
                Read(type, data);

                index += length + 1;
            }
        }

        private void Read(byte type, byte[] data)
        {
            switch (type)
            {
                case TypeShortName:
                case TypeCompleteName:
                    LocalName = Encoding.UTF8.GetString(data);
                    break;
                case TypeTxPower:
                    if (data.Length > 0)
                        TxPowerLevel = (sbyte)data[0];
                    break;
                case TypeIncomplete16:
                case TypeComplete16:
                    for (int i = 0; i + 1 < data.Length; i += 2)
                        AddService(From16Bit(data[i] | (data[i + 1] << 8)));
                    break;
                case TypeIncomplete128:
                case TypeComplete128:
                    for (int i = 0; i + 15 < data.Length; i += 16)
                        AddService(From128Bit(data, i));
                    break;
                case TypeServiceData16:
                    if (data.Length >= 2)
                    {
                        var payload = new byte[data.Length - 2];
                        Array.Copy(data, 2, payload, 0, payload.Length);
                        ServiceData[From16Bit(data[0] | (data[1] << 8))] = payload;
                    }
                    break;
                case TypeManufacturerData:
                    ManufacturerSpecificData = data;
                    break;
                case TypeBigInfo:
                    BigInfo = data;
                    break;
            }
        }

        private void AddService(Guid uuid)
        {
            if (!ServiceUUIDs.Contains(uuid))
                ServiceUUIDs.Add(uuid);
        }

        /// <summary>
        /// A 16-bit UUID placed in the Bluetooth base UUID.
        /// </summary>
        public static Guid From16Bit(int shortUuid)
        {
            return new Guid(string.Format("0000{0:x4}-0000-1000-8000-00805f9b34fb", shortUuid & 0xFFFF));
        }

        /// <summary>
        /// A 128-bit UUID as advertised, least significant byte first.
        /// </summary>
        private static Guid From128Bit(byte[] data, int offset)
        {
            var bigEndian = new byte[16];
            for (int i = 0; i < 16; i++)
                bigEndian[i] = data[offset + 15 - i];
            return new Guid(Convert.ToHexString(bigEndian).Insert(20, "-").Insert(16, "-").Insert(12, "-").Insert(8, "-"));
        }
    }
}
