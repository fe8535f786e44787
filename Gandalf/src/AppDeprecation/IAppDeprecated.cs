/*
 * Contract for telling users the app is deprecated: a check, an awaitable dialog, scheduled and
 * immediate notifications, notification handling and a welcome-screen rule.
 */
using System.Threading.Tasks;

namespace Gandalf.AppDeprecation;

public interface IAppDeprecated
{
    bool IsDeprecated();
    Task ShowDialog();
    void StartScheduledNotifications();
    void SendNotification();
    void HandleNotification();
    bool HasPendingNotifications(bool clearPendingNotifications);
    Task RunRuleFromWelcomeScreen();
}
