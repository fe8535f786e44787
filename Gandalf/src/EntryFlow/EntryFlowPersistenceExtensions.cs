/*
 * Extension methods give IPersistenceManager a getter and a same-named setter for each of two
 * boolean user settings. Every setter writes the value and then calls FlushUserSettings, so each
 * change is flushed at once rather than left for a later flush.
 */
using Persistence;

namespace Gandalf
{
    public static class EntryFlowPersistenceExtensions
    {
        /// <summary>
        /// These strings are the stored setting names; if one changes, values saved under the old
        /// name are no longer read.
        /// </summary>
        private const string KeyEntryFlowCompleted = "settings.entry.flow.completed";
        private const string KeySuggestedAppRejected = "settings.suggested.app.rejected";

        public static bool EntryFlowCompleted(this IPersistenceManager persistenceManager) =>
            persistenceManager.GetUserSettingAsBool(KeyEntryFlowCompleted);

        public static void EntryFlowCompleted(this IPersistenceManager persistenceManager, bool completed)
        {
            persistenceManager.SetUserSetting(KeyEntryFlowCompleted, completed);
            persistenceManager.FlushUserSettings();
        }

        public static bool SuggestedAppRejected(this IPersistenceManager persistenceManager) =>
            persistenceManager.GetUserSettingAsBool(KeySuggestedAppRejected);

        public static void SuggestedAppRejected(this IPersistenceManager persistenceManager, bool rejected)
        {
            persistenceManager.SetUserSetting(KeySuggestedAppRejected, rejected);
            persistenceManager.FlushUserSettings();
        }
    }
}
