/*
 * Declares two contracts: one creates simple or favorite-activation notifications, each giving a
 * boolean, and reports background state; the other asynchronously checks, requests and decides
 * notification permission and shows a turn-on dialog.
 */
using Gandalf.Favorites;
using Gandalf.Logging;
using Gandalf.ViewModels.Dialogs;
using CyveZo.App.Common.Logging;
using CyveZo.App.Services;
using System.Threading.Tasks;

namespace Gandalf.Managers.NotificationPermission
{
    public interface INotificationCreationManager
    {
        bool IsAppInBackground { get; }
        bool CreateSimpleNotification(string title, string body, string notificationId);
        bool CreateFavoriteActivationNotification(Favorite favorite);
    }

    public interface INotificationPermissionManager
    {
        Task<bool> CheckNotificationSettingsStatus();
        Task<bool> ShowTurnOnNotificationsDialog();
        Task<bool> RequestAuthentication();
        Task<bool> PermissionIsDecided();
    }
}
