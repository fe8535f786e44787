using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyveZo.App.Tracking
{
    /// <summary>
    /// An analytics back end that receives the tracked events.
    /// </summary>
    public interface INativeTracker
    {
        /// <summary>
        /// Events are sent only while the state is Enabled.
        /// </summary>
        Task SetEnabledAsync(NativeTrackerEnabled enabled);

        void TrackEvent(string eventName, IDictionary<string, string> eventData);
    }
}
