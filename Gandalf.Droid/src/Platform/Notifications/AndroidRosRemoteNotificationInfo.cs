/*
 * Turns the key/value payload of a remote-session push into one notification-info object; the
 * payload may come as a string dictionary or as an Android Bundle. Both Parse overloads copy the
 * message text and the RSR id, read the type string, and then hand that string to
 * PopulateInstance. PopulateInstance maps it to a RosRemoteNotificationType. IsValid then lets
 * callers drop any payload whose type did not map to a known value.
 */
using System.Collections.Generic;
using Gandalf.ROS;
using TypeConverter = Gandalf.Extensions.TypeConverter;

namespace Gandalf.Droid.Platform.Notifications
{
    public class AndroidRosRemoteNotificationInfo : RosRemoteNotificationInfo
    {
        #region Values

        /// <summary>
        /// Payload key that holds the notification text. DroidROSIntentNotification also uses it to
        /// strip the extra once the intent is handled.
        /// </summary>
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
            // A null payload skips all parsing, so the returned object keeps the default
            // NotificationType, because PopulateInstance never runs.
            AndroidRosRemoteNotificationInfo info = new AndroidRosRemoteNotificationInfo();

            if (data != null)
            {
                // A payload without the type key (a call push) yields NOT_SUPPORTED, as the Bundle
                // variant does.
                data.TryGetValue(messageKeyType, out string typeValue);

                // Each key is checked first, so a missing message or RSR id leaves that property
                // null instead of throwing, as the indexer would.
                if (data.ContainsKey(MessageDataType))
                {
                    info.Message = data[MessageDataType];
                }

                if (data.ContainsKey(RsrIdKey))
                {
                    info.RsrId = data[RsrIdKey];
                }

                // Runs after Message and RsrId are set, and it only writes NotificationType.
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
            AndroidRosRemoteNotificationInfo info = new AndroidRosRemoteNotificationInfo();

            if (data != null)
            {
                // Bundle.GetString returns null for an absent key, so no ContainsKey checks are
                // needed here; a null type later maps to NotSupported.
                string typeValue = data.GetString(messageKeyType);

                info.Message = data.GetString(MessageDataType);
                info.RsrId = data.GetString(RsrIdKey);

                PopulateInstance(info, typeValue);
            }

            return info;
        }

        /// <summary>
        /// Maps the raw type string to a notification type by exact, case-sensitive match against
        /// the inherited type constants. A value that differs only in letter case ends as
        /// NotSupported, as does a null, empty or blank string.
        /// </summary>
        private static void PopulateInstance(AndroidRosRemoteNotificationInfo instance, string typeValue)
        {
            if (!string.IsNullOrWhiteSpace(typeValue))
            {
                switch (typeValue)
                {
                    case RftTypeStringValue:
                        instance.NotificationType = RosRemoteNotificationType.RFT;
                        break;
                    case RfuTypeStringValue:
                        instance.NotificationType = RosRemoteNotificationType.RFU;
                        break;
                    case CloseRsrTypeStringValue:
                        instance.NotificationType = RosRemoteNotificationType.CloseRSR;
                        break;
                    case RftRatingTypeStringValue:
                        instance.NotificationType = RosRemoteNotificationType.RFTRating;
                        break;
                    case RftRatingReminderTypeStringValue:
                        instance.NotificationType = RosRemoteNotificationType.RFTRatingReminder;
                        break;
                    case RftRatingFinalTypeStringValue:
                        instance.NotificationType = RosRemoteNotificationType.RFTRatingFinal;
                        break;
                    default:
                        instance.NotificationType = RosRemoteNotificationType.NotSupported;
                        break;
                }
            }
            else
            {
                instance.NotificationType = RosRemoteNotificationType.NotSupported;
            }
        }

        #endregion  // Static members

        #region Properties

        /// <summary>
        /// True for every mapped type. Callers such as DroidROSIntentNotification stop handling the
        /// payload when this is false.
        /// </summary>
        public bool IsValid => NotificationType != RosRemoteNotificationType.NotSupported;

        /// <summary>
        /// Gets the message of Voip notification
        /// </summary>
        public string Message { get; private set; }

        #endregion  // Properties
    }
}
