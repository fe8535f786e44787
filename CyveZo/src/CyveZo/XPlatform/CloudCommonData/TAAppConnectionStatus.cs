/*
 * Connection status values, with Unknown as the zero default.
 */
namespace CyveZo.XPlatform.CloudCommonData
{
    public enum TAAppConnectionStatus
    {
        Unknown,
        Accepted,
        AcceptedAudioVideo,
        Rejected,
        UNAUTHORIZED_ACCESS,
    }
}
