namespace CyveZo.XPlatform.CloudCommonData.Models
{
    /// <summary>
    /// Release notes of a firmware version.
    /// </summary>
    public class RFUReleaseNotesDataModel
    {
        public string FirmwareVersion { get; set; }

        public int MarketingInfoId { get; set; }

        public string MarketingInfo { get; set; }

        public HearingInstrumentDataModel HearingInstrument { get; set; }
    }
}
