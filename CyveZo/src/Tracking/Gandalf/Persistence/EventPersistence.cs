/*
 * Stores event records as user settings through an IPersistenceManager. Each record's setting name
 * is its prefix, a dot and its key. Writing and deleting address one name, and reading fetches
 * every setting matching the prefix plus a dot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Persistence;
using CyveZo.App.Tracking.External.Persistence;

namespace Tracking.Gandalf.Persistence
{
    public class EventPersistence : IEventPersistence
    {
        private readonly IPersistenceManager _persistenceManager;

        public EventPersistence(IPersistenceManager persistenceManager)
        {
            // A null manager throws ArgumentNullException here rather than failing on the first
            // write.
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
        }

        public void WriteEvent(string prefix, string key, string eventRecord)
        {
            // Prefix Events and key 7 give the setting name Events.7. Writing with an existing
            // name passes it to SetUserSetting again with the new record.
            _persistenceManager.SetUserSetting(prefix + "." + key, eventRecord);
        }

        public void DeleteEvent(string prefix, string key)
        {
            _persistenceManager.DeleteUserSetting(prefix + "." + key);
        }

        public Dictionary<string, string> ReadEvents(string prefix)
        {
            // The wildcard result is cast to a KeyValuePair array, so any other runtime type
            // throws InvalidCastException. Null values map to null through ?., and duplicate keys
            // make ToDictionary throw.
            return ((KeyValuePair<string, object>[])_persistenceManager.GetUserSettingsForStringWildCard(prefix + "."))
                .ToDictionary(i => i.Key, i => i.Value?.ToString());
        }
    }
}
