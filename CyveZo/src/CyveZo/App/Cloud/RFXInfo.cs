using System;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// A remote update the cloud holds for the user: a remote fine tuning (RFT) or a remote
    /// firmware update (RFU), with the instruments it is for and its status.
    /// </summary>
    public class RFXInfo
    {
        public RFXInfo()
        {
        }

        public RFXInfo(RFXType type)
        {
            Type = type;
        }

        public RFXType Type { get; set; }

        public string RFTID { get; set; }

        public string RFUID { get; set; }

        public string RSRId { get; set; }

        public string Description { get; set; }

        public DateTimeOffset ReceivedDate { get; set; }

        public bool IsNew { get; set; }

        public RFTStatus RFTStatus { get; set; }

        public RFUStatus RFUStatus { get; set; }

        public HearingInstrumentInfo HiLeft { get; set; }

        public HearingInstrumentInfo HiRight { get; set; }

        /// <summary>
        /// The fitting packages of a remote fine tuning, once downloaded.
        /// </summary>
        public RFXPackageInfo RemoteFineTuningData { get; set; }
    }
}
