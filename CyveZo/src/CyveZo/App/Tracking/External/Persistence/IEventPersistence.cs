using System.Collections.Generic;

namespace CyveZo.App.Tracking.External.Persistence
{
    /// <summary>
    /// Event records kept until they are sent, grouped under a prefix.
    /// </summary>
    public interface IEventPersistence
    {
        void WriteEvent(string prefix, string key, string eventRecord);

        void DeleteEvent(string prefix, string key);

        /// <summary>
        /// The records under the prefix, by their full key ("prefix.key").
        /// </summary>
        Dictionary<string, string> ReadEvents(string prefix);
    }
}
