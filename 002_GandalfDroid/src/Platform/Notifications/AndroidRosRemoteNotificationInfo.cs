using System.Collections.Generic;
using Gandalf.ROS;
using TypeConverter = Gandalf.Extensions.TypeConverter;

namespace Gandalf.Droid.Platform.Notifications
{
    /// <summary>
    /// Maps a remote session push payload onto the base type's notification type, message and
    /// RsrId; it is valid only when the type key names a known session event.
    /// </summary>
    public class AndroidRosRemoteNotificationInfo : RosRemoteNotificationInfo
    {
        #region Values

        public const string MessageDataType = "message";

        #endregion  // Values

        #region Static members

        /// <summary>
        /// Convert data from push notification message to <see cref="AndroidRosRemoteNotificationInfo"/> instance
        /// </summary>
        /// <param name="data">Data of RSR remote notification message</param>
        /// <returns>AndroidRosRemoteNotificationInfo instance</returns>
        public static AndroidRosRemoteNotificationInfo Parse(IDictionary<string, string> data)
        {
            AndroidRosRemoteNotificationInfo info = new AndroidRosRemoteNotificationInfo();

            if (data != null)
            {
                // The indexer throws KeyNotFoundException when the type key is absent, whereas the
                // message and RsrId keys are optional and guarded.
                string typeValue = data[messageKeyType];

                if (data.ContainsKey(MessageDataType))
                {
                    info.Message = data[MessageDataType];
                }

                if (data.ContainsKey(messageKeyRsrId))
                {
                    info.RsrId = data[messageKeyRsrId];
                }

                PopulateInstance(info, typeValue);
            }

            return info;
        }

        /// <summary>
        /// Convert data from push notification message to <see cref="AndroidRosRemoteNotificationInfo"/> instance
        /// </summary>
        /// <param name="data">Data of RSR remote notification message</param>
        /// <returns>AndroidRosRemoteNotificationInfo instance</returns>
        public static AndroidRosRemoteNotificationInfo Parse(Android.OS.Bundle data)
        {
            // Bundle variant: GetString returns null for absent keys, so a bundle without a type
            // key yields NOT_SUPPORTED instead of throwing.
            AndroidRosRemoteNotificationInfo info = new AndroidRosRemoteNotificationInfo();

            if (data != null)
            {
                string typeValue = data.GetString(messageKeyType);

                info.Message = data.GetString(MessageDataType);
                info.RsrId = data.GetString(messageKeyRsrId);

                PopulateInstance(info, typeValue);
            }

            return info;
        }

        /// <summary>
        /// Null, empty or whitespace type values and any unknown key all end as NOT_SUPPORTED,
        /// which makes IsValid false.
        /// </summary>
        private static void PopulateInstance(AndroidRosRemoteNotificationInfo instance, string typeValue)
        {
            if (!string.IsNullOrWhiteSpace(typeValue))
            {
                switch (typeValue)
                {
                    case RsrRftApsKey:
                        instance.NotificationType = RosRemoteNotificationType.RSR_RFT;
                        break;
                    case RsrRfuApsKey:
                        instance.NotificationType = RosRemoteNotificationType.RSR_RFU;
                        break;
                    case RsrCloseApsKey:
                        instance.NotificationType = RosRemoteNotificationType.RSR_CLOSE;
                        break;
                    case RsrRftRatingApsKey:
                        instance.NotificationType = RosRemoteNotificationType.RSR_RFT_RATING;
                        break;
                    case RsrRftRatingReminderApsKey:
                        instance.NotificationType = RosRemoteNotificationType.RSR_RFT_RATING_REMINDER;
                        break;
                    case RsrRftRatingFinalApsKey:
                        instance.NotificationType = RosRemoteNotificationType.RSR_RFT_RATING_FINAL;
                        break;
                    default:
                        instance.NotificationType = RosRemoteNotificationType.NOT_SUPPORTED;
                        break;
                }
            }
            else
            {
                instance.NotificationType = RosRemoteNotificationType.NOT_SUPPORTED;
            }
        }

        #endregion  // Static members

        #region Properties

        public bool IsValid => NotificationType != RosRemoteNotificationType.NOT_SUPPORTED;

        /// <summary>
        /// Gets the message of Voip notification
        /// </summary>
        public string Message { get; private set; }

        #endregion  // Properties
    }
}
