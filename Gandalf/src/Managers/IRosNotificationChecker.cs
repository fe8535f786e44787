/*
 * Contract that asynchronously finds the first pending or unhandled remote notification,
 * optionally filtered by type and, for pending ones, by a UTC time, and clears pending
 * notifications of all or one type, or all unhandled ones.
 */
using Gandalf.ROS;
using System;
using System.Threading.Tasks;

namespace Gandalf.Managers
{
    public interface IRosNotificationChecker
    {
        Task<RosRemoteNotificationInfo> GetFirstPendingRosRemoteNotificationInfo();
        Task<RosRemoteNotificationInfo> GetFirstPendingRosRemoteNotificationInfo(RosRemoteNotificationType rosRemoteNotificationType);
        Task<RosRemoteNotificationInfo> GetFirstPendingRosRemoteNotificationInfo(DateTime afterUtcDateTime);
        Task<RosRemoteNotificationInfo> GetFirstPendingRosRemoteNotificationInfo(RosRemoteNotificationType rosRemoteNotificationType, DateTime afterUtcDateTime);

        void ClearPendingRosNotifications();
        void ClearPendingRosNotifications(RosRemoteNotificationType rosRemoteNotificationType);

        Task<RosRemoteNotificationInfo> GetFirstUnhandledRosRemoteNotificationInfo();
        Task<RosRemoteNotificationInfo> GetFirstUnhandledRosRemoteNotificationInfo(RosRemoteNotificationType rosRemoteNotificationType);

        /// <summary>
        /// Unlike the pending clear, this has no per-type overload.
        /// </summary>
        void ClearUnhandledNotifications();
    }
}
