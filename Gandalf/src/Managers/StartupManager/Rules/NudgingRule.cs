/*
 * Starts the nudging process by recording a UTC timestamp once the initial onboarding alert has
 * been shown and the nudge intro has not. IsMatchAsync reads both flags. ExecuteAsync does nothing
 * while a VoIP session is bound and otherwise writes the timestamp only if none is stored yet.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Gandalf.Managers.VoipManager;
using Persistence;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class NudgingRule : IRuleAsync
    {
        private readonly IPersistenceManager _persistenceManager;
        private readonly IVoipManager _voipManager;

        public NudgingRule(IPersistenceManager persistenceManager, IVoipManager voipManager)
        {
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _voipManager = voipManager ?? throw new ArgumentNullException(nameof(voipManager));
        }

        /// <summary>
        /// Read on every access, so a change to the setting takes effect without recreating the
        /// rule.
        /// </summary>
        public bool ShowInDemoMode => _persistenceManager.GetUserSettingAsBool("settings.nudging.in.demo.mode");

        public bool ShowInEntryFlow => false;

        public Task<bool> ExecuteAsync()
        {
            // A bound session returns false and leaves the timestamp untouched, so a later run can
            // still record it.
            if (_voipManager.IsBound)
            {
                return Task.FromResult(false);
            }

            KickOffNudgingProcess();

            return Task.FromResult(true);
        }

        public Task<bool> IsMatchAsync()
        {
            // initial alert has to be shown before showing nudges.
            var didShowInitialAlert = _persistenceManager.GetUserSettingAsBool("settings.oboarding.prompt.shown");

            // nudge is already shown
            var didShowNudge = _persistenceManager.GetUserSettingAsBool("settings.nudging.intro.shown");
            return Task.FromResult(didShowInitialAlert && !didShowNudge);
        }

        private void KickOffNudgingProcess()
        {
            // An existing timestamp is kept, so repeated matches do not move the start time; the
            // value is written with the invariant culture and flushed at once.
            if (string.IsNullOrEmpty(_persistenceManager.GetUserSettingAsString("settings.nudging.time.stamp")))
            {
                _persistenceManager.SetUserSetting("settings.nudging.time.stamp", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
                _persistenceManager.FlushUserSettings();
            }
        }
    }
}
