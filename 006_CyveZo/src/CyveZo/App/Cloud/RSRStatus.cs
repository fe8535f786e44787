namespace CyveZo.App.Cloud
{
    public enum RSRStatus
    {
        Undefined,
        Unknown,
        NotSpecified,
        Pending,
        Sent,
        InTransit,
        Processing,
        Responded,
        Replied,
        AutoReplyOverDue,
        Closed,
        Failed,
    }
}
