/*
 * Implements IRosNotificationChecker for Android with almost no behaviour. Every lookup of a
 * pending, tapped or unhandled notification returns a null Task, not a task whose result is null.
 * Callers must therefore check the task for null before awaiting it. Only clearing pending
 * notifications has an effect, and it goes through NotificationChannelHelper. Clearing tapped or
 * unhandled notifications does nothing.
 */
using Android.App;
using Gandalf.Droid.Platform.Notifications;
using Gandalf.Managers;
using Gandalf.ROS;
using H.Mobile;
using System;
using System.Threading.Tasks;

namespace Gandalf.Droid.Platform
{
    public class DroidRosNotificationChecker : IRosNotificationChecker
    {
        public DroidRosNotificationChecker()
        {
        }
        

        public Task<RosRemoteNotificationInfo> GetFirstPendingRosRemoteNotificationInfo()
        {
            return null;
        }

        /// <summary>
        /// The time filter is ignored, and the result is null like the other lookups.
        /// </summary>
        public Task<RosRemoteNotificationInfo> GetFirstPendingRosRemoteNotificationInfo(DateTime afterUtcDateTime)
        {
            return null;
        }

        public Task<RosRemoteNotificationInfo> GetFirstPendingRosRemoteNotificationInfo(RosRemoteNotificationType rosRemoteNotificationType)
        {
            return null;
        }

        public Task<RosRemoteNotificationInfo> GetFirstPendingRosRemoteNotificationInfo(RosRemoteNotificationType rosRemoteNotificationType,
                                                                                            DateTime afterUtcDateTime)
        {
            return null;
        }

        public void ClearPendingRosNotifications()
        {
            NotificationChannelHelper.CancelRosNotifications();
        }

        /// <summary>
        /// The notification type is not used. Both overloads cancel the same set of ROS
        /// notifications through the helper.
        /// </summary>
        public void ClearPendingRosNotifications(RosRemoteNotificationType rosRemoteNotificationType)
        {
            NotificationChannelHelper.CancelRosNotifications();
        }

        public Task<RosRemoteNotificationInfo> GetFirstTappedRosRemoteNotificationInfo()
        {
            return null;
        }

        public Task<RosRemoteNotificationInfo> GetFirstTappedRosRemoteNotificationInfo(RosRemoteNotificationType rosRemoteNotificationType)
        {
            return null;
        }

        public void ClearTappedNotifications()
        {
        }

        public Task<RosRemoteNotificationInfo> GetFirstUnhandledRosRemoteNotificationInfo()
        {
            return null;
        }

        public Task<RosRemoteNotificationInfo> GetFirstUnhandledRosRemoteNotificationInfo(RosRemoteNotificationType rosRemoteNotificationType)
        {
            return null;
        }

        public void ClearUnhandledNotifications()
        {
        }
    }
}
