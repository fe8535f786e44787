/*
 * Rating values; NotSet, value 0, is the default in RemoteFineTuningRatingsModel.
 */
namespace CyveZo.XPlatform.CloudCommonData
{
    public enum RFTRatingsValue
    {
        NotSet,
        Unspecified,
        Sad,
        Neutral,
        Happy,
        Perfect,
    }
}
