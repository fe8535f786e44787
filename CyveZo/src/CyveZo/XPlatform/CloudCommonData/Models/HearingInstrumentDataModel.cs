using CyveZo.XPlatform.Common;

namespace CyveZo.XPlatform.CloudCommonData.Models
{
    /// <summary>
    /// A hearing instrument as the cloud knows it. Ids and addresses are base64 texts.
    /// </summary>
    public class HearingInstrumentDataModel
    {
        public string HIID { get; set; }

        public string HIIDAsString => HIID;

        public string BTAddress { get; set; }

        public EarSide EarSide { get; set; }

        public string DeviceName { get; set; }

        public int BrandId { get; set; }

        public int CustomerCode { get; set; }

        public string FirmwareVersion { get; set; }

        public ulong LastFittedID { get; set; }

        public bool IsRFTEnabled { get; set; }

        public bool IsRFUEnabled { get; set; }
    }
}
