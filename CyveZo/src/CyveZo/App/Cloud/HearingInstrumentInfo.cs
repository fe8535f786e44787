using System;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// A hearing instrument as registered with the cloud: its id, Bluetooth address, side, last
    /// fitting and the remote services enabled for it.
    /// </summary>
    public class HearingInstrumentInfo
    {
        public byte[] HIID { get; set; }

        /// <summary>
        /// The id as the cloud writes it (base64); empty while no id is set.
        /// </summary>
        public string HIIDAsString => HIID == null ? string.Empty : Convert.ToBase64String(HIID);

        public ulong BluetoothAddress { get; set; }

        public Earside EarSide { get; set; }

        public ulong LastFittedId { get; set; }

        public string FirmwareVersion { get; set; }

        public string DeviceName { get; set; }

        public int BrandId { get; set; }

        public int CustomerCode { get; set; }

        public bool IsRFTEnabled { get; set; }

        public bool IsRFUEnabled { get; set; }
    }
}
