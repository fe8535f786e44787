using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CyveZo.App.Tracking
{
    /// <summary>
    /// Hands every event and every enabled state on to each of its trackers. A test instance
    /// (isTest) keeps events from reaching the trackers.
    /// </summary>
    public class MultiTracker : IMultiTracker
    {
        private readonly List<INativeTracker> _trackers;

        public MultiTracker(bool isTest, params INativeTracker[] trackers)
        {
            IsTest = isTest;
            _trackers = (trackers ?? new INativeTracker[0]).Where(t => t != null).ToList();
        }

        public bool IsTest { get; }

        public Task SetEnabledAsync(NativeTrackerEnabled enabled)
        {
            return Task.WhenAll(_trackers.Select(t => t.SetEnabledAsync(enabled)));
        }

        public void TrackEvent(string eventName, IDictionary<string, string> eventData)
        {
            if (IsTest)
                return;

            foreach (var tracker in _trackers)
            {
                tracker.TrackEvent(eventName, eventData);
            }
        }
    }
}
