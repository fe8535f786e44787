namespace CyveZo.App.Cloud
{
    /// <summary>
    /// The state of a remote service request. The cloud's four states are 0: Undefined, 1: Closed,
    /// 2: Failed, 3: Sent; the other names of a state stand for the same value.
    /// </summary>
    public enum RSRStatus
    {
        Undefined = 0,
        Closed = 1,
        Failed = 2,
        Sent = 3,
        Unknown = Undefined,
        NotSpecified = Undefined,
        Responded = Closed,
        Replied = Closed,
        Pending = 4,
        InTransit,
        Processing,
        AutoReplyOverDue,
    }
}
