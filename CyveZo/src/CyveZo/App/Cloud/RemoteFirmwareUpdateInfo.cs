using CyveZo.XPlatform.CommonDataFormatAPI.Models;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// A remote firmware update package for one hearing instrument.
    /// </summary>
    public class RemoteFirmwareUpdateInfo
    {
        public string RfuId { get; set; }

        public string FirmwareVersion { get; set; }

        public HearingInstrumentInfo HearingInstrument { get; set; }

        public FirmwareUpdateData UpdateData { get; set; }

        /// <summary>
        /// The firmware that restores the instrument when the update fails.
        /// </summary>
        public FirmwareUpdateData RestoreData { get; set; }
    }
}
