namespace CyveZo.XPlatform.CloudCommonData.Models
{
    /// <summary>
    /// States held in RemoteFineTuningRatingsModel.Status, which defaults to Open, value 0.
    /// </summary>
    public enum RFTRatingsStatus
    {
        Open,
        Submitted,
        Delayed,
        Expired,
        Closed,
    }
}
