namespace Gandalf.ROS
{
    /// <summary>
    /// Base type for parsed push payloads. Subclasses fill NotificationType and RsrId from the
    /// payload keys below.
    /// </summary>
    public abstract class RosRemoteNotificationInfo
    {
        /// <summary>
        /// Some notification in right format message:
        /// {
        /// "aps": {
        ///        "alert" : "Content here",   --> notification text
        ///        "sound" : "default",        --> necesary for iOS sound
        ///    },
        ///    "gn-type" : "RFT",               --> if this exists ROS load, if not default notification
        ///    "gn-rsr-id" : "-1"               --> if this exits RSR load to open specific page
        /// }
        /// </summary>

        protected const string RftTypeStringValue = "RFT";
        protected const string RfuTypeStringValue = "RFU";
        protected const string CloseRsrTypeStringValue = "CloseRSR";

        protected const string RftRatingTypeStringValue = "RFTRating";
        protected const string RftRatingReminderTypeStringValue = "RFTRatingReminder";
        protected const string RftRatingFinalTypeStringValue = "RFTRatingFinal";

        /// <summary>
        /// Public, mutable copy of TypeKey. Changing it does not affect TypeKey.
        /// </summary>
        public static string messageKeyType = "gn-type";
        protected const string TypeKey = "gn-type";

        public const string RsrIdKey = "gn-rsr-id";
        protected const string RftRateNowActionID = "RFTRateNow";
        protected const string RftRateLaterActionID = "RFTRateLater";

        public RosRemoteNotificationType NotificationType { get; set; }
        public string RsrId { get; protected set; }
    }
}
