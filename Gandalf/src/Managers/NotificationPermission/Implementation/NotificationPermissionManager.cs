/*
 * Default notification-permission answers that do no platform work: settings report as enabled,
 * the dialog and authorization requests report false, and the permission counts as already
 * decided. All four methods are virtual, so a subclass can replace them with real checks.
 */
using System.Threading.Tasks;


namespace Gandalf.Managers.NotificationPermission.Implementation
{
    public class NotificationPermissionManager : INotificationPermissionManager
    {
        private readonly Persistence.IPersistenceManager _persistenceManager;
        public NotificationPermissionManager(Persistence.IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager;
        }

        public virtual Task<bool> CheckNotificationSettingsStatus()
        {
            return Task.FromResult(true);
        }

        public virtual Task<bool> ShowTurnOnNotificationsDialog()
        {
            return Task.FromResult(false);
        }

        public virtual Task<bool> RequestAuthentication()
        {
            return Task.FromResult(false);
        }

        public virtual Task<bool> PermissionIsDecided()
        {
            return Task.FromResult(true);
        }
    }
}
