using System.Collections.Generic;

namespace CyveZo.App.Tracking.Events
{
    /// <summary>
    /// Sends one tracked event, with no details, one key/value detail or several.
    /// </summary>
    public interface IEventTracker
    {
        void Event(EventType eventType);

        void Event(EventType eventType, string key, string value);

        void Event(EventType eventType, Dictionary<string, string> eventData);
    }
}
