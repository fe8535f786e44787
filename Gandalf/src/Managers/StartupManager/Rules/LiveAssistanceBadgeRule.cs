/*
 * Refreshes the live-assistance permissions badge when tele-audiology is available to this user,
 * or when the test setting forces it on. The rule runs in demo mode but is skipped during the
 * entry flow. The match test reads settings synchronously and wraps the result in a completed
 * task.
 */
using System;
using System.Threading.Tasks;
using static Gandalf.Brands.CommonCheckerJSON;
using Gandalf.Classes;
using Gandalf.Managers.VoipManager;
using Persistence;
using CyveZo.App.Cloud;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class LiveAssistanceBadgeRule : IRuleAsync
    {
        private readonly IVoipPermissionsBadgeManager _permissionsBadgeManager;
        private readonly ICloudManager _cloudManager;
        private readonly IPersistenceManager _persistenceManager;

        /// <summary>
        /// All three dependencies are required, so a null argument throws when the rule is built
        /// rather than later during a rule pass.
        /// </summary>
        public LiveAssistanceBadgeRule(IVoipPermissionsBadgeManager permissionsBadgeManager,
            ICloudManager cloudManager, IPersistenceManager persistenceManager)
        {
            _permissionsBadgeManager = permissionsBadgeManager ?? throw new System.ArgumentNullException(nameof(permissionsBadgeManager));
            _cloudManager = cloudManager ?? throw new System.ArgumentNullException(nameof(cloudManager));
            _persistenceManager = persistenceManager ?? throw new System.ArgumentNullException(nameof(persistenceManager));
        }

        public bool ShowInDemoMode => true;
        public bool ShowInEntryFlow => false;

        public Task<bool> IsMatchAsync()
        {
            // The test setting shows the badge even when tele-audiology is off or demo mode is on;
            // otherwise all three conditions must hold.
            return Task.FromResult((CommonBrandData.TeleAudiologyEnabled && _cloudManager.Register.IsTeleAudiologyEnabled && !DemoModeHelper.IsInDemoMode) ||
                                   _persistenceManager.GetUserSettingAsBool("testSettings.la.testModeVisible"));
        }

        /// <summary>
        /// Always reports true once the badge manager's Update returns; an exception thrown by
        /// Update reaches the caller unchanged.
        /// </summary>
        public Task<bool> ExecuteAsync()
        {
            _permissionsBadgeManager.Update();
            return Task.FromResult(true);
        }
    }
}
