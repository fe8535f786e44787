/*
 * Shows the notification permission screen when the platform supports the prompt, the permission
 * is still undecided and the terms are accepted. Inside the entry flow it always matches; outside
 * it, a persisted nudge counter decides. ExecuteAsync deletes that counter and navigates to the
 * permission screen, passing whether it was reached outside the entry flow.
 */
using System.Diagnostics.CodeAnalysis;
using Gandalf.Managers.NotificationPermission;
using Gandalf.Terms;
using Platform = H.Mobile.Platform;
using Gandalf.ViewModels.Permissions;
using Persistence;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using Gandalf.EntryFlow;

namespace Gandalf.Managers.StartupManager.Rules
{
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public class NotificationPermissionRule : RuleAsync
    {
        private readonly INotificationPermissionManager _notificationPermissionManager;
        private readonly ITermsManager _termsManager;
        private readonly Persistence.IPersistenceManager _persistenceManager;
        private readonly IMvxNavigationService _navigationService;
        private readonly IEntryFlowManager _entryFlowManager;
        /// <summary>
        /// Limits the counter update to the first ShouldNudge call on this instance; every later
        /// call returns false.
        /// </summary>
        private bool _didCheckNudge;
        /// <summary>
        /// Count of nudge checks at which the nudge fires.
        /// </summary>
        private readonly int _executeInEvery = 3;

        public NotificationPermissionRule(
            INotificationPermissionManager notificationPermissionManager,
            ITermsManager termsManager,
            Persistence.IPersistenceManager persistenceManager,
            IMvxNavigationService navigationService,
            IEntryFlowManager entryFlowManager)
        {
            _notificationPermissionManager = notificationPermissionManager ?? throw new System.ArgumentNullException(nameof(notificationPermissionManager));
            _termsManager = termsManager ?? throw new System.ArgumentNullException(nameof(termsManager));
            _persistenceManager = persistenceManager ?? throw new System.ArgumentNullException(nameof(persistenceManager));
            _navigationService = navigationService ?? throw new System.ArgumentNullException(nameof(navigationService));
            _entryFlowManager = entryFlowManager ?? throw new System.ArgumentNullException(nameof(entryFlowManager));
        }

        public override bool ShowInDemoMode => false;
        public override bool ShowInEntryFlow => true;

        public override async Task<bool> IsMatchAsync()
        {
            // Only Android 13 or above and iOS get past this gate.
            if (!Platform.IsAndroid_13_OrAbove && !Platform.IsIOS)
            {
                return false;
            }

            if (await _notificationPermissionManager.PermissionIsDecided())
            {
                return false;
            }

            if (!_termsManager.IsTermsAccepted())
            {
                return false;
            }

            if (_entryFlowManager.IsInEntryFlow)
            {
                return true;
            }

            return ShouldNudge();
        }

        public override async Task<bool> ExecuteAsync()
        {
            // The counter is deleted before navigating, so the next cycle reads the default 0.
            ResetNudging();
            await AllowNotificationsPermissionViewModel.Navigate(_navigationService, !_entryFlowManager.IsInEntryFlow);
            return true;
        }

        private bool ShouldNudge()
        {
            if (!_didCheckNudge)
            {
                _didCheckNudge = true;
                // Trace: stored 0 becomes 1 and is saved, false; stored 1 becomes 2 and is saved,
                // false; stored 2 becomes 3, equals _executeInEvery and returns true without
                // saving, so the stored value stays 2 until ResetNudging deletes it.
                int nudgeCount = _persistenceManager.GetUserSettingAsInt("settings.notification.nudgeCount", 0);
                nudgeCount++;
                if (nudgeCount == _executeInEvery)
                {
                    return true;
                }

                _persistenceManager.SetUserSetting("settings.notification.nudgeCount", nudgeCount);
            }
            return false;
        }

        private void ResetNudging()
        {
            _persistenceManager.DeleteUserSetting("settings.notification.nudgeCount");
        }
    }
}
