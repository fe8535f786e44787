using System;

namespace CyveZo.App.Tracking.Events
{
    /// <summary>
    /// The name of a tracked event, taken from an enum member.
    /// </summary>
    public class EventType
    {
        public EventType(Enum eventType)
        {
            if (eventType == null)
                throw new ArgumentNullException(nameof(eventType));
            Name = eventType.ToString();
        }

        public EventType(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
