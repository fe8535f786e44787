/*
 * Moves two onboarding boolean settings from their old keys to new ones, deleting each old key
 * after copying its value. The task ignores the version pair and applies whenever either old key
 * holds a value.
 */
using Persistence;
using System;

namespace Gandalf.Migration.Tasks
{
    public class OnboardingMigrationTask : IMigrationTask
    {
        private readonly IPersistenceManager _persistenceManager;

        public OnboardingMigrationTask(IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager;
        }


        public bool IsApplicable(Version oldVersion, Version newVersion)
        {
            //We should migrate this data only if it exists.
            if (_persistenceManager.GetUserSettingAsBoolNullable("settings.nboarding.shown").HasValue) return true;
            if (_persistenceManager.GetUserSettingAsBoolNullable("settings.onboarding.isallowed").HasValue) return true;
            return false;
        }

        public void Execute()
        {
            // Each pair is handled on its own, so one old key may be present while the other is
            // not.
            MigrateBoolSetting("settings.onboarding.isallowed", "settings.onboarding.prompt.isallowed");
            MigrateBoolSetting("settings.nboarding.shown", "settings.oboarding.prompt.shown");
        }

        /// <summary>
        /// An old key with no stored value is skipped, so no default is written under the new key.
        /// </summary>
        private void MigrateBoolSetting(string oldKey, string newKey)
        {
            var isAllowed = _persistenceManager.GetUserSettingAsBoolNullable(oldKey);
            if (isAllowed != null)
            {
                _persistenceManager.SetUserSetting(newKey, isAllowed.Value);
                _persistenceManager.DeleteUserSetting(oldKey);
            }
        }
    }
}
