namespace CyveZo.XPlatform.CloudCommonData.ModelData
{
    /// <summary>
    /// The state of a live assistance session as the cloud reports it.
    /// </summary>
    public class TeleAudiologySessionStatus
    {
        public string SessionId { get; set; }

        public TAFSWConnectionStatus FSWConnectionStatus { get; set; }

        public TAAppConnectionStatus PatientConnectionStatus { get; set; }

        public TAAppRejectedReasonCode? RejectedReason { get; set; }
    }
}
