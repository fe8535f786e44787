using System.Collections.Generic;
using CyveZo.App.Tracking;

namespace Cyvezo.App.SimpleTracker
{
    /// <summary>
    /// Trackers for code that sends events without the IoC container: each event is handed to
    /// every tracker added here.
    /// </summary>
    public static class SimpleTrackerProvider
    {
        private static readonly List<INativeTracker> Trackers = new List<INativeTracker>();

        public static void AddTracker(INativeTracker tracker)
        {
            if (tracker == null)
                return;
            lock (Trackers)
            {
                if (!Trackers.Contains(tracker))
                    Trackers.Add(tracker);
            }
        }

        public static void TrackEvent(string eventName, IDictionary<string, string> eventData)
        {
            INativeTracker[] trackers;
            lock (Trackers)
            {
                trackers = Trackers.ToArray();
            }
            foreach (var tracker in trackers)
                tracker.TrackEvent(eventName, eventData);
        }
    }
}
