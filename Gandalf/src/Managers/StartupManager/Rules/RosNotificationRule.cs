/*
 * Handles remote notifications at startup. Matching stops at once when the VoIP manager is bound.
 * Otherwise it matches if any notification is unhandled, or if any is pending since the persisted
 * last-check time. Execution reads that time and stores the current UTC time in its place. Then,
 * for each notification type, it handles the first pending notification since the old time, or
 * else the first unhandled one. Finally it clears the unhandled list.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Gandalf.Managers.VoipManager;
using Persistence;
using CyveZo.App.Cloud;
using CyveZo.App.Common.Logging;
using Gandalf.Managers.NotificationPermission;

namespace Gandalf.Managers.StartupManager.Rules;

public class RosNotificationRule : IRuleAsync
{
    private readonly INotificationCreationManager _notificationCreationManager;
    private readonly IPersistenceManager _persistenceManager;
    private readonly IRosNotificationChecker _rosNotificationChecker;
    private readonly IVoipManager _voipManager;
    private readonly ICloudManager _cloudManager;

    /// <summary>
    /// User setting that holds the UTC time of the latest check, stored as an invariant-culture
    /// string.
    /// </summary>
    private const string _latestCheckUtcTimeKey = "Gandalf.ROS.RosNotificationRule.LatestCheckUtcTimeKey";

    public RosNotificationRule(INotificationCreationManager notificationCreationManager, IPersistenceManager persistenceManager,
        IRosNotificationChecker rosNotificationChecker, IVoipManager voipManager, ICloudManager cloudManager)
    {
        _notificationCreationManager = notificationCreationManager;
        _persistenceManager = persistenceManager;
        _rosNotificationChecker = rosNotificationChecker;
        _voipManager = voipManager;
        _cloudManager = cloudManager;
    }

    public bool ShowInDemoMode => false;

    public bool ShowInEntryFlow => false;

    public Task<bool> ExecuteAsync()
    {
        // The old time is read before the new one is stored, so this run still sees notifications
        // that arrived between the previous check and now.
        var latestCheck = GetLatestCheck();

        SetLatestCheck(DateTime.UtcNow);

        foreach (Gandalf.ROS.RosRemoteNotificationType notifType in Enum.GetValues(typeof(Gandalf.ROS.RosRemoteNotificationType)))
        {
            // Result blocks until the checker's task finishes, and each notification type gets at
            // most one notification handled per run.
            var notificationInfo = _rosNotificationChecker.GetFirstPendingRosRemoteNotificationInfo(notifType, latestCheck).Result;
            if (notificationInfo == null)
            {
                // Falls back to an unhandled notification of the same type when nothing of that
                // type is pending since the old check.
                notificationInfo = _rosNotificationChecker.GetFirstUnhandledRosRemoteNotificationInfo(notifType).Result;
            }
            if (notificationInfo != null)
            {
                logger.Trace("Handle pending RosNotification of type {0}", notificationInfo.ToString());
                Gandalf.ROS.RosNotificationHelper.HandleNotification(new AlwaysActiveStateReporter(), notificationInfo, null, true);
            }
        }

        // Runs after every type has been processed. An unhandled entry whose type already had a
        // pending notification is cleared without being passed to the helper.
        _rosNotificationChecker.ClearUnhandledNotifications();

        return Task.FromResult(true);
    }

    public Task<bool> IsMatchAsync()
    {
        if (_voipManager.IsBound)
        {
            logger.Trace("LA IsBound.");
            return Task.FromResult(false);
        }

        var firstUnhandledNotification = _rosNotificationChecker.GetFirstUnhandledRosRemoteNotificationInfo();
        if (firstUnhandledNotification != null)
        {
            logger.Trace("One or more notifications has been received while the app was in foreground or was tapped by the user.");
            return Task.FromResult(true);
        }

        var latestCheck = GetLatestCheck();
        var firstPendingNotification = _rosNotificationChecker.GetFirstPendingRosRemoteNotificationInfo(latestCheck);
        if (firstPendingNotification != null)
        {
            logger.Trace("One or more new notifications was found in Control Center.");
            return Task.FromResult(true);
        }

        return Task.FromResult(false);
    }

    private DateTime GetLatestCheck()
    {
        string latestCheckString = _persistenceManager.GetUserSettingAsString(_latestCheckUtcTimeKey);

        if (string.IsNullOrEmpty(latestCheckString))
        {
            // A missing or empty setting yields DateTime.MinValue, so on the first run every
            // pending notification counts as new.
            return DateTime.MinValue;
        }

        // The default invariant format keeps whole seconds only, so the stored time is truncated
        // to the second and parses back with an unspecified Kind.
        return DateTime.Parse(latestCheckString, CultureInfo.InvariantCulture);
    }

    private void SetLatestCheck(DateTime dt)
    {
        _persistenceManager.SetUserSetting(_latestCheckUtcTimeKey, dt.ToString(CultureInfo.InvariantCulture));
    }
    
    private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RosNotificationRule>();

    /// <summary>
    /// Reports the application as active no matter its real state. It is passed to the helper for
    /// notifications handled during startup.
    /// </summary>
    public class AlwaysActiveStateReporter : Gandalf.ROS.IApplicationStateReporter
    {
        public bool IsApplicationActive { get { return true; } }
    }
}
