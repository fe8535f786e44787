using System.Collections.Generic;

namespace Gandalf.Droid.Platform.Notifications
{
    /// <summary>
    /// Call push payload; the call type is read from the "type" key, while remote session pushes
    /// use "gn-type".
    /// </summary>
    public class AndroidVoipNotificationInfo
    {
        #region Values

        public const string MessageDataType = "message";
        public const string messageKeyType = "gn-type";               // Use for CancelCall
        public const string messageKeyVoipType = "type";              // Use for StartCall & CancelCall BUT NOT for RSR - that use key: "gn-type
        protected const string StartCallTypeStringValue = "StartCall";
        protected const string CancelCallTypeStringValue = "CancelCall";

        #endregion  // Values

        #region Properties

        /// <summary>
        /// Gets the message of Voip notification
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// gets the sessionID
        /// </summary>
        public string SessionId { get; private set; }


        /// <summary>
        /// gets the tokenId
        /// </summary>
        public string TokenId { get; private set; }


        /// <summary>
        /// gets a boolean stating value for hasVideo
        /// </summary>
        public string HasVideoObj { get; private set; }


        /// <summary>
        /// gets the name of the caller that rings on the device
        /// </summary>
        public string CallerName { get; private set; }

        /// <summary>
        /// gets the ApiKey
        /// </summary>
        public string ApiKey { get; private set; }

        /// <summary>
        /// If set to true, will suspend this device from accepting acceptRendezvous requests.
        /// </summary>
        public bool SuspendRendezvousService { get; set; }

        /// <summary>
        /// Gets the notification type.
        /// </summary>
        /// <value>The type of the notification.</value>
        public AndroidVoipNotificationType NotificationType { get; protected set; }

        #endregion

        #region Static members

        /// <summary>
        /// Convert data from push notification message to <see cref="AndroidVoipNotificationInfo"/> instance
        /// </summary>
        /// <param name="data">Data of Voip notification message</param>
        /// <returns>AndroidVoipNotificationInfo instance</returns>
        public static AndroidVoipNotificationInfo Parse(IDictionary<string, string> data)
        {
            AndroidVoipNotificationInfo info = new AndroidVoipNotificationInfo();

            if (data != null)
            {
                // Throws KeyNotFoundException when the "type" key is missing; an empty or
                // whitespace value leaves the default type StartCall.
                string typeValue = data[messageKeyVoipType];

                if (!string.IsNullOrWhiteSpace(typeValue))
                {
                    switch (typeValue)
                    {
                        case StartCallTypeStringValue:
                            // HandleStartCallNotification returns a new instance, so the
                            // NotificationType set on the discarded one is lost and the result
                            // keeps the default StartCall.
                            info.NotificationType = AndroidVoipNotificationType.StartCall;
                            info = HandleStartCallNotification(data);
                            break;
                        case CancelCallTypeStringValue:
                            info.NotificationType = AndroidVoipNotificationType.CancelCall;
                            break;
                        default:
                            // Any type other than CancelCall is handled as an incoming call.
                            info.NotificationType = AndroidVoipNotificationType.StartCall;
                            info = HandleStartCallNotification(data);
                            break;
                    }
                }
            }

            return info;
        }

        public enum AndroidVoipNotificationType
        {
            StartCall,
            CancelCall,
            NotSupported,
        }

        #endregion  // Static members


        /// <summary>
        /// All five call keys are required and the indexer throws if one is missing. The suspend
        /// flag is optional and is true only for "true" in any case or "1".
        /// </summary>
        private static AndroidVoipNotificationInfo HandleStartCallNotification(IDictionary<string, string> apsDict)
        {
            return new AndroidVoipNotificationInfo
            {
                SessionId = apsDict["sessionid"],
                TokenId = apsDict["tokenid"],
                HasVideoObj = apsDict["hasvideo"],
                CallerName = apsDict["callername"],
                ApiKey = apsDict["apikey"],
                SuspendRendezvousService = apsDict.ContainsKey("suspendrendezvousservice") ? apsDict["suspendrendezvousservice"].ToLower() == true.ToString().ToLower() || apsDict["suspendrendezvousservice"] == "1" : false,
            };
        }

        public bool IsValid => NotificationType != AndroidVoipNotificationType.NotSupported;
    }
}
