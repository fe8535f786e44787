namespace CyveZo.XPlatform.CloudCommonData.Models
{
    /// <summary>
    /// A hearing instrument as the cloud knows it.
    /// </summary>
    public class HearingInstrumentDataModel
    {
        public string HIID { get; set; }

        public string HIIDAsString => HIID;

        public string BTAddress { get; set; }

        public string EarSide { get; set; }

        public string DeviceName { get; set; }

        public string BrandId { get; set; }

        public string CustomerCode { get; set; }

        public string FirmwareVersion { get; set; }

        public string LastFittedID { get; set; }

        public bool IsRFTEnabled { get; set; }

        public bool IsRFUEnabled { get; set; }

        public string State { get; set; }
    }
}
