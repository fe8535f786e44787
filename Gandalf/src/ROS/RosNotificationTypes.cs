/*
 * Declares remote notification types, now-or-later action types and flow actions; RfxFlowAction
 * starts at 1, so its default zero value is no member.
 */
namespace Gandalf.ROS
{
    public enum RosRemoteNotificationType
    {
        NotSupported,
        RFT,
        RFU,
        CloseRSR,
        RFTRating,
        RFTRatingReminder,
        RFTRatingFinal
    }

    public enum RosRemoteActionType
    {
        Now,
        Later,
    }

    public enum RfxFlowAction
    {
        InstallRft = 1,
        InstallRfu,
        InstallRfxAfterStreamer,
        InstallRsrAfterStreamer,
    }
}
