/*
 * Opens the missed-call view while a live-assistance missed call is recorded as a stored timestamp
 * setting. The ShowViewRuleAsync base shows the view, so this class supplies only the match test.
 * The rule runs in demo mode but not during the entry flow.
 */
using Gandalf.ViewModels.OpenTok;
using System.Threading.Tasks;
using Persistence;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class LiveAssistanceMissedCallRule : ShowViewRuleAsync<LiveAssistanceMissedCallViewModel, bool>
    {
        private readonly IPersistenceManager _persistenceManager;
        public LiveAssistanceMissedCallRule(IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager ?? throw new System.ArgumentNullException(nameof(persistenceManager));
        }

        public override bool ShowInDemoMode => true;
        public override bool ShowInEntryFlow => false;

        public override async Task<bool> IsMatchAsync()
        {
            // Shown while a missed-call timestamp is stored; IsExecuting stops a second dialog
            // from stacking on one already open.
            return await ShouldShowMissedCallDialog() && !IsExecuting;
        }
        
        /// <summary>
        /// Any non-empty value counts and its content is never parsed; a null or empty setting
        /// means there is no missed call.
        /// </summary>
        private Task<bool> ShouldShowMissedCallDialog()
        {
            return Task.FromResult(
                !string.IsNullOrEmpty(
                    _persistenceManager.GetUserSettingAsString(
                        "settings.la.missedCall.timestamp")));
        }
    }
}
