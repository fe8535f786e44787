/*
 * Lets callers pass a GandalfEventType directly. Each overload wraps the enum in an EventType and
 * forwards it to the IEventTracker method of the same shape: no data, one key-value pair or a
 * dictionary.
 */
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Events;
using System.Collections.Generic;

namespace CyveZo.App.Tracking.Gandalf.Extensions
{
    public static class IEventTrackerExtensions
    {
        public static void Event(this IEventTracker eventTracker, GandalfEventType eventType)
        {
            // Wrapping happens on every call, so each event gets a new EventType built from the
            // enum value.
            var trackingEventType = new EventType(eventType);

           eventTracker.Event(trackingEventType);
        }

        public static void Event(this IEventTracker eventTracker, GandalfEventType eventType, string key, string value)
        {
            var trackingEventType = new EventType(eventType);

            eventTracker.Event(trackingEventType, key, value);
        }

        public static void Event(this IEventTracker eventTracker, GandalfEventType eventType, Dictionary<string, string> eventData)
        {
            var trackingEventType = new EventType(eventType);

            eventTracker.Event(trackingEventType, eventData);
        }
    }
}
