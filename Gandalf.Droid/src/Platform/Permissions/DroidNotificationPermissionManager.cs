/*
 * Answers the base notification permission manager's questions through the MAUI permission API
 * using the PostNotifications definition.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Managers.NotificationPermission.Implementation;
using Microsoft.Maui.ApplicationModel;
using Persistence;

namespace Gandalf.Droid.Platform.Permissions
{
    public class DroidNotificationPermissionManager : NotificationPermissionManager
    {
        public DroidNotificationPermissionManager(IPersistenceManager persistenceManager) : base(persistenceManager)
        {
        }

        /// <summary>
        /// Only Granted yields true, so a denied permission is reported the same as one never
        /// asked.
        /// </summary>
        public override async Task<bool> PermissionIsDecided()
        {
            var postPermissionStatus = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<PostNotifications>();
            return postPermissionStatus == PermissionStatus.Granted;
        }

        public override async Task<bool> RequestAuthentication()
        {
            // Any result other than Granted, including Denied, yields false.
            var postPermissionStatus = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<PostNotifications>();
            return postPermissionStatus == PermissionStatus.Granted;
        }
    }
}
