namespace CyveZo.XPlatform.CloudCommonData.Models
{
    /// <summary>
    /// A remote firmware update offered for one hearing instrument, and its status.
    /// </summary>
    public class RemoteFirmwareUpdateDataModel
    {
        public string RFUID { get; set; }

        public RemotePackageDataTypeRFU RFUType { get; set; }

        public string FirmwareVersion { get; set; }

        public string TargetedFirmwareVersion { get; set; }

        public HearingInstrumentDataModel HearingInstrument { get; set; }

        public CyveZo.App.Cloud.RFUStatus Status { get; set; }

        public string PackageData { get; set; }
    }
}
