/*
 * Debug-output tracker. SetEnabledAsync stores the flag and completes at once, and TrackEvent
 * writes a line only while the flag is Enabled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CyveZo.App.Tracking
{
    /// <summary>
    /// Writes each tracked event as one line (name and details) while tracking is enabled.
    /// </summary>
    public class ConsoleTracker : INativeTracker
    {
        private readonly IDebug _debug;
        private NativeTrackerEnabled _enabled = NativeTrackerEnabled.Disabled;

        public ConsoleTracker(IDebug debug)
        {
            _debug = debug;
        }

        public Task SetEnabledAsync(NativeTrackerEnabled enabled)
        {
            _enabled = enabled;
            // The change is written even when tracking is being disabled, because only TrackEvent
            // checks the flag.
            _debug?.WriteLine("Tracking: {0}", enabled);
            return Task.CompletedTask;
        }

        public void TrackEvent(string eventName, IDictionary<string, string> eventData)
        {
            // Nothing is written unless tracking is Enabled and a debug writer was supplied.
            if (_enabled != NativeTrackerEnabled.Enabled || _debug == null)
                return;

            // Example: data a=1 and b=2 gives "Tracking event: name a=1, b=2" in the dictionary's
            // enumeration order. Null or empty data gives just the name.
            var details = eventData == null || eventData.Count == 0
                ? string.Empty
                : " " + string.Join(", ", eventData.Select(d => d.Key + "=" + d.Value));
            _debug.WriteLine("Tracking event: " + eventName + details);
        }
    }
}
