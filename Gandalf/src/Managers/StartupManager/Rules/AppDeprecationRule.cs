/*
 * Startup rule that shows the app-deprecation dialog and starts scheduled deprecation
 * notifications when the app is deprecated and a view model is on screen, throttled by a cooldown
 * that the startup loop checks through ICooldownRule.
 */
using System;
using System.Threading.Tasks;
using Gandalf.AppDeprecation;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class AppDeprecationRule : RuleAsync, ICooldownRule
    {
        private readonly IGNPresenter _presenter;
        private readonly IAppDeprecated _appDeprecated;
        private readonly Persistence.IPersistenceManager _persistenceManager;

        public AppDeprecationRule (IGNPresenter presenter, IAppDeprecated appDeprecated, Persistence.IPersistenceManager persistenceManager)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            _appDeprecated = appDeprecated ?? throw new ArgumentNullException(nameof(appDeprecated));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
        }

        public override bool ShowInDemoMode => true;
        
        public override bool ShowInEntryFlow => true;

        public override Task<bool> IsMatchAsync()
        {
            // The non-short-circuiting & evaluates IsDeprecated even when no view model is shown.
            var isMatch = _presenter.CurrentShownViewModel != null & _appDeprecated.IsDeprecated();

            return Task.FromResult(isMatch);
        }

        public override async Task<bool> ExecuteAsync()
        {
            _appDeprecated.StartScheduledNotifications();

            await _appDeprecated.ShowDialog();
            
            return true;
        }

        /// <summary>
        /// Read by the startup loop for its cooldown check and log message. When notifications are
        /// pending, the getter first calls ResetCooldown. The value is TimeSpan.FromHours(4), i.e.
        /// 14,400,000 ms.
        /// </summary>
        public long CooldownTimeMs
        {
            get
            {
                if (_appDeprecated.HasPendingNotifications(true))
                {
                    this.ResetCooldown(_persistenceManager);
                }

                return (long) TimeSpan.FromHours(4).TotalMilliseconds;
            }
        }
    }
}
