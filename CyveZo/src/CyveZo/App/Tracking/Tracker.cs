/*
 * Event calls forward a type's Name and data straight to the native tracker. GetEvent caches one
 * object per event interface and builds it on first request by reflection over the loaded
 * assemblies. A missing implementation fails at that first request.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking
{
    /// <summary>
    /// Sends the app's events to the native tracker. GetEvent hands out one instance per event
    /// group interface: the class in the loaded assemblies that implements it, created with this
    /// tracker as its event tracker.
    /// </summary>
    public class Tracker : ITracker
    {
        private readonly INativeTracker _nativeTracker;
        private readonly ConcurrentDictionary<Type, ITrackingEvent> _events = new ConcurrentDictionary<Type, ITrackingEvent>();

        public Tracker(INativeTracker nativeTracker)
        {
            _nativeTracker = nativeTracker ?? throw new ArgumentNullException(nameof(nativeTracker));
        }

        public T GetEvent<T>() where T : ITrackingEvent
        {
            // GetOrAdd may run CreateEvent more than once if two threads ask at the same moment,
            // but only one instance is stored and returned to both.
            return (T)_events.GetOrAdd(typeof(T), CreateEvent);
        }

        public void Event(EventType eventType)
        {
            Event(eventType, new Dictionary<string, string>());
        }

        public void Event(EventType eventType, string key, string value)
        {
            Event(eventType, new Dictionary<string, string> { { key, value } });
        }

        public void Event(EventType eventType, Dictionary<string, string> eventData)
        {
            if (eventType == null)
                throw new ArgumentNullException(nameof(eventType));

            // eventType is required because its Name becomes the tracked event name. Null data is
            // sent as an empty dictionary.
            _nativeTracker.TrackEvent(eventType.Name, eventData ?? new Dictionary<string, string>());
        }

        private ITrackingEvent CreateEvent(Type eventInterface)
        {
            // Dynamic assemblies are skipped. The first qualifying class in assembly and type
            // order wins, so with several implementations the choice depends on load order.
            var implementation = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(GetTypes)
                .FirstOrDefault(t => t.IsClass && !t.IsAbstract && eventInterface.IsAssignableFrom(t)
                                     && t.GetConstructor(new[] { typeof(IEventTracker) }) != null);

            // Throwing here leaves nothing cached for the interface, so a later GetEvent searches
            // again.
            if (implementation == null)
                throw new InvalidOperationException("No tracking event implements " + eventInterface.FullName);

            // The tracker itself is passed as the sole constructor argument.
            return (ITrackingEvent)Activator.CreateInstance(implementation, this);
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // When some types fail to load, the ones that did load are still searched, and the
                // null entries for the failed ones are dropped.
                return e.Types.Where(t => t != null);
            }
        }
    }
}
