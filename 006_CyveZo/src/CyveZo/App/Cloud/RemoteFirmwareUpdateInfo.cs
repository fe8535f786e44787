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

        public byte[] UpdateData { get; set; }

        public byte[] RestoreData { get; set; }
    }
}
