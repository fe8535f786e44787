/*
 * Turns a HearingInstrumentProfile into one JSON string with Newtonsoft.Json and stores it in the
 * user settings under a fixed key, so each save replaces the previous profile. The settings are
 * flushed right after every write.
 */
using CyveZo.App.Model;
using Gandalf.Repository.Interfaces;
using Newtonsoft.Json;
using Persistence;

namespace Gandalf.Repository
{
    /// <summary>
    /// Keeps the hearing system settings in the user settings.
    /// </summary>
    public class HearingSystemSettingsRepository : IHearingSystemSettingsRepository
    {
        private const string KeyHearingInstrumentProfile = "settings.hearing.instrument.profile";

        private readonly IPersistenceManager _persistenceManager;

        public HearingSystemSettingsRepository(IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager;
        }

        public void SaveHearingInstrumentProfile(HearingInstrumentProfile profile)
        {
            // A null profile is not rejected: SerializeObject gives the text "null", which is
            // stored like any other value.
            _persistenceManager.SetUserSetting(KeyHearingInstrumentProfile, JsonConvert.SerializeObject(profile));
            _persistenceManager.FlushUserSettings();
        }
    }
}
