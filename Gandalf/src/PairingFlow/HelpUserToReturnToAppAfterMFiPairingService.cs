/*
 * Schedules three staggered local notifications asking the user to come back to the app when the
 * pairing provider reports a change while the app is in the background. They are dismissed once
 * the app becomes active or once all three have had time to show. Start subscribes to the pairing
 * provider's change event and the app state manager's confirmation event, and Stop removes both
 * handlers. The pairing configuration decides both whether to prompt and how long to wait before
 * the first notification.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Managers;
using CyveZo.App.Model.PairingProvider;

namespace Gandalf.PairingFlow
{
    public class HelpUserToReturnToAppAfterMFiPairingService : Interfaces.IHelpUserToReturnToAppAfterMFiPairingService
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<HelpUserToReturnToAppAfterMFiPairingService>();
        private readonly IPairingProvider _pairingProvider;
        private readonly IAppStateManager _appStateManager;
        private readonly ILocalNotification _localNotification;

        public HelpUserToReturnToAppAfterMFiPairingService(IPairingProvider pairingProvider, IAppStateManager appStateManager, ILocalNotification localNotification)
        {
            _pairingProvider = pairingProvider ?? throw new ArgumentNullException(nameof(pairingProvider));
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
            _localNotification = localNotification ?? throw new ArgumentNullException(nameof(localNotification));
        }

        public void Start()
        {
            // Stop runs first so that calling Start twice leaves one subscription per event;
            // removing a handler that was never added is a no-op for C# events.
            Stop();
            _pairingProvider.OnPairingChanged += Provider_OnPairingChanged;
            _appStateManager.AppStateConfirmed += OnAppStateConfirmed;
        }

        public void Stop()
        {
            _pairingProvider.OnPairingChanged -= Provider_OnPairingChanged;
            _appStateManager.AppStateConfirmed -= OnAppStateConfirmed;
        }

        private void OnAppStateConfirmed(object sender, AppStateChangedEventArgs e)
        {
            // Only a switch to the active state clears the prompts, since a user who is back in
            // the app no longer needs them.
            if (e.New.IsAppActive)
            {
                ClearReturnToAppNotification();
            }
        }

        private void Provider_OnPairingChanged(object sender, EventArgs e)
        {
            Logger.Trace($"Provider_OnPairingChanged, {_pairingProvider.Configuration}");
            if (ShouldHelpUserToReturnToApp())
            {
                // Not awaited, so this handler returns while the notification sequence runs on its
                // own.
                HelpUserToReturnToAppAsync().FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// Both checks must pass: a configuration other than None and an inactive app, so a pairing
        /// change seen in the foreground schedules nothing.
        /// </summary>
        private bool ShouldHelpUserToReturnToApp()
        {
            if (!HasPairedInMfiHi)
            {
                return false;
            }
            if (!IsAppInBackground)
            {
                return false;
            }

            return true;
        }

        private async Task HelpUserToReturnToAppAsync()
        {
            // Each offset adds 0, 1 or 2 times the 5 s visibility duration to the start delay: 3,
            // 8 and 13 s for the Both configuration, otherwise 0.5, 5.5 and 10.5 s.
            ScheduleReturnToAppNotification(LocalNotificationIdentifier.PairingReturnToApp1, NotificationStartDelay + NotificationVisibilityDuration.MultiplyBy(0));
            ScheduleReturnToAppNotification(LocalNotificationIdentifier.PairingReturnToApp2, NotificationStartDelay + NotificationVisibilityDuration.MultiplyBy(1));
            ScheduleReturnToAppNotification(LocalNotificationIdentifier.PairingReturnToApp3, NotificationStartDelay + NotificationVisibilityDuration.MultiplyBy(2));
            // The wait covers the start delay plus three full visibility slots (18 s for Both,
            // 15.5 s otherwise), so the clear below comes after the third slot has ended.
            await WaitUntilAllNotificationsHasBeenShownAsync();
            ClearReturnToAppNotification();
        }

        private void ScheduleReturnToAppNotification(LocalNotificationIdentifier identifier, TimeSpan delay)
        {
            Logger.Trace($"ScheduleReturnToAppNotification, delay = {delay}");
            // The delay is handed over in milliseconds, so 3 s becomes 3000.
            _localNotification.SendLocalNotification("", "", Resources.Strings.ParingReturnToAppNotification, identifier, true, delay: delay.TotalMilliseconds);
        }

        private void ClearReturnToAppNotification()
        {
            Logger.Trace("ClearReturnToAppNotification");
            _localNotification.DismissNotifications(new[] {LocalNotificationIdentifier.PairingReturnToApp1});
            _localNotification.DismissNotifications(new[] {LocalNotificationIdentifier.PairingReturnToApp2});
            _localNotification.DismissNotifications(new[] {LocalNotificationIdentifier.PairingReturnToApp3});
        }

        private bool IsAppInBackground => !_appStateManager.IsAppActive;
        private bool HasPairedInMfiHi => _pairingProvider.Configuration != PairingConfiguration.None;
        private bool HasPairedInBinauralMfiHi => _pairingProvider.Configuration == PairingConfiguration.Both;
        /// <summary>
        /// 3 s when the configuration is Both, and 0.5 s for any other configuration.
        /// </summary>
        private TimeSpan NotificationStartDelay => TimeSpan.FromSeconds(HasPairedInBinauralMfiHi ? 3 : 0.5);
        private TimeSpan NotificationVisibilityDuration => TimeSpan.FromSeconds(5);

        private async Task WaitUntilAllNotificationsHasBeenShownAsync()
        {
            await Task.Delay(NotificationStartDelay + NotificationVisibilityDuration.MultiplyBy(3));
        }
    }
}
