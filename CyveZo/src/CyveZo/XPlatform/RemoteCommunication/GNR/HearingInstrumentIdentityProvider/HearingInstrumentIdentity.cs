/*
 * Immutable record of a hearing instrument's identity. The constructor stores each argument in a
 * matching get-only property and nothing changes afterwards, so an instance always reports the
 * values it was built with.
 */
using CyveZo.XPlatform.BleIdentifier;

namespace CyveZo.XPlatform.RemoteCommunication.GNR.HearingInstrumentIdentityProvider
{
    /// <summary>
    /// Who a hearing instrument is: serial number, product, fitting, firmware and side.
    /// </summary>
    public class HearingInstrumentIdentity
    {
        /// <summary>
        /// Arguments are stored as given, without checks, so null strings or out-of-range numbers
        /// pass straight through.
        /// </summary>
        public HearingInstrumentIdentity(
            string serialNumber,
            int productId,
            uint lastFittedId,
            Brand brand,
            string firmwareVersion,
            string hardwarePlatform,
            DeviceConfiguration deviceConfiguration,
            int side,
            int ownNetworkId,
            int otherNetworkId,
            bool isCharging,
            int deviceOptions,
            int privateLabel,
            int rieDetectData,
            bool isBonded,
            bool isLeAudio,
            bool isFlexDevice)
        {
            SerialNumber = serialNumber;
            ProductId = productId;
            LastFittedId = lastFittedId;
            Brand = brand;
            FirmwareVersion = firmwareVersion;
            HardwarePlatform = hardwarePlatform;
            DeviceConfiguration = deviceConfiguration;
            Side = side;
            OwnNetworkId = ownNetworkId;
            OtherNetworkId = otherNetworkId;
            IsCharging = isCharging;
            DeviceOptions = deviceOptions;
            PrivateLabel = privateLabel;
            RieDetectData = rieDetectData;
            IsBonded = isBonded;
            IsLeAudio = isLeAudio;
            IsFlexDevice = isFlexDevice;
        }

        public string SerialNumber { get; }
        public int ProductId { get; }
        /// <summary>
        /// Unsigned, unlike the other numeric fields, so a value above int.MaxValue, such as
        /// 3000000000, is held without wrapping to a negative number.
        /// </summary>
        public uint LastFittedId { get; }
        public Brand Brand { get; }
        public string FirmwareVersion { get; }
        public string HardwarePlatform { get; }
        public DeviceConfiguration DeviceConfiguration { get; }

        /// <summary>
        /// 1 for the left instrument, 0 for the right.
        /// </summary>
        public int Side { get; }
        /// <summary>
        /// The own and other network ids are stored independently; no relation between them is
        /// enforced here.
        /// </summary>
        public int OwnNetworkId { get; }
        public int OtherNetworkId { get; }
        public bool IsCharging { get; }
        public int DeviceOptions { get; }
        public int PrivateLabel { get; }
        public int RieDetectData { get; }
        /// <summary>
        /// Stored as the caller passed it; it is not read from IBleDevice.IsBonded here.
        /// </summary>
        public bool IsBonded { get; }
        public bool IsLeAudio { get; }
        public bool IsFlexDevice { get; }
    }
}
