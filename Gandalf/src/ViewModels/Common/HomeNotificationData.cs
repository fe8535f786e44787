/*
 * Stores the home-notification flags in user settings: whether to show the notification and which
 * type to show. The constructor fetches the persistence manager, blocking on its Result, and loads
 * both values. Each setter logs, stores and flushes the new value before raising PropertyChanged,
 * so a change is written through immediately.
 */
using System.ComponentModel;

using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;

namespace Gandalf.ViewModels.Common
{
    public class HomeNotificationData : INotifyPropertyChanged
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<HomeNotificationData>();
        private const string ShowNotificationSettingsName = "Gandalf.ViewModels.Common.HomeNotificationViewModel.ShowNotification";
        /// <summary>
        /// Saved values are found by these exact key strings; changing a key makes values stored
        /// under the old one unreachable.
        /// </summary>
        private const string NotificationTypeKey = "Gandalf.ViewModels.Common.HomeNotificationViewModel.NotificationType";

        private bool showNotification;
        private Persistence.IPersistenceManager persistenceManager;
        private HomeNotificationType notificationType = HomeNotificationType.Update;

        public HomeNotificationData()
        {
            persistenceManager = Singleton.Get<Persistence.IPersistenceManager>().Result;

            showNotification = persistenceManager.GetUserSettingAsBool(ShowNotificationSettingsName);
            int rawNotificationType = persistenceManager.GetUserSettingAsInt(NotificationTypeKey);
            // A stored number that matches no HomeNotificationType member is ignored, and the
            // Update default stays in place.
            if (System.Enum.IsDefined(typeof(HomeNotificationType), rawNotificationType))
                notificationType = (HomeNotificationType)rawNotificationType;
        }

        public bool ShowNotification
        {
            get => showNotification;
            set
            {
                logger.Trace("Setting ShowNotification to {0}", value);
                showNotification = value;
                persistenceManager.SetUserSetting(ShowNotificationSettingsName, value);
                // Flushing on every set writes the setting out at once instead of waiting for a
                // later flush.
                persistenceManager.FlushUserSettings();

                PropertyChanged.Raise(this, nameof(ShowNotification));
            }
        }

        public HomeNotificationType NotificationType
        {
            get => notificationType;
            set
            {
                logger.Trace("Setting NotificationType to {0}", value);
                notificationType = value;
                // Stored as its integer value, which the constructor converts back after the
                // IsDefined check.
                persistenceManager.SetUserSetting(NotificationTypeKey, (int)value);
                persistenceManager.FlushUserSettings();

                PropertyChanged.Raise(this, nameof(NotificationType));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
