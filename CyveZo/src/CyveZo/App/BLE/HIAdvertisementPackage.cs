using System.Globalization;

namespace CyveZo.App.BLE
{
    /// <summary>
    /// What a hearing instrument tells about itself in its advertisement. Read from the
    /// manufacturer specific data, after its two-byte company identifier:
    /// byte 0 flags (bit 0: left side), 1 brand, 2-3 product id, 4-7 serial number, 8-11 last
    /// fitted id, 12-14 firmware version (major, minor, build), 15 hardware platform, 16 receiver
    /// configuration, 17-18 own network id, 19-20 other network id, 21 device options, 22 receiver
    /// detection data; numbers least significant byte first. Fields the data is too short for stay
    /// zero.
    /// </summary>
    public class HIAdvertisementPackage
    {
        public HIAdvertisementPackage()
        {
        }

        public HIAdvertisementPackage(BLEAdvertisementPackage advertisementPackage)
        {
            AdvertisementPackage = advertisementPackage;
            var data = advertisementPackage?.ManufacturerSpecificData;
            if (data == null || data.Length < 2)
                return;

            var payload = new byte[data.Length - 2];
            System.Array.Copy(data, 2, payload, 0, payload.Length);

            IsLeftSide = (Byte(payload, 0) & 0x01) != 0;
            Brand = Byte(payload, 1);
            ProductId = (int)Number(payload, 2, 2);
            Serialnumber = Number(payload, 4, 4);
            LastFittedId = Number(payload, 8, 4);
            FirmwareVersion = payload.Length > 14
                ? string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", payload[12], payload[13], payload[14])
                : null;
            HardwarePlatform = payload.Length > 15 ? payload[15].ToString(CultureInfo.InvariantCulture) : null;
            DeviceReceiverConfig = Byte(payload, 16);
            OwnNetworkId = (int)Number(payload, 17, 2);
            OtherNetworkId = (int)Number(payload, 19, 2);
            DeviceOptions = Byte(payload, 21);
            RieDetectData = Byte(payload, 22);
        }

        /// <summary>
        /// The advertisement this was read from; null when it was made from known values.
        /// </summary>
        public BLEAdvertisementPackage AdvertisementPackage { get; }

        public bool IsLeftSide { get; set; }

        public byte Brand { get; set; }

        public int ProductId { get; set; }

        public uint Serialnumber { get; set; }

        public string SerialnumberAsText => Serialnumber.ToString(CultureInfo.InvariantCulture);

        public uint LastFittedId { get; set; }

        public string FirmwareVersion { get; set; }

        public string HardwarePlatform { get; set; }

        /// <summary>
        /// The receiver configuration, counted from 1; 0 means not given.
        /// </summary>
        public byte DeviceReceiverConfig { get; set; }

        public int OwnNetworkId { get; set; }

        public int OtherNetworkId { get; set; }

        public byte DeviceOptions { get; set; }

        public int RieDetectData { get; set; }

        private static byte Byte(byte[] data, int index) => index < data.Length ? data[index] : (byte)0;

        private static uint Number(byte[] data, int index, int length)
        {
            uint value = 0;
            for (int i = length - 1; i >= 0; i--)
                value = (value << 8) | Byte(data, index + i);
            return value;
        }
    }
}
