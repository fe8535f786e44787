// Stand-in for the Firebase Analytics service behind the app's tracker: keeps the events it is sent while tracking is enabled.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking;

namespace CyveZo.App.Analytics.Firebase.Droid.Tracking
{
    /// <summary>
    /// Sends tracked events to analytics. Events arrive only between Initialize and a state other
    /// than Enabled; each one is kept (name, details, time) and written to the log.
    /// </summary>
    public class DroidFirebaseTracker : INativeTracker
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<DroidFirebaseTracker>();

        private readonly Context _context;
        private readonly List<TrackedEvent> _events = new List<TrackedEvent>();
        private NativeTrackerEnabled _enabled = NativeTrackerEnabled.Disabled;

        public DroidFirebaseTracker(Context context)
        {
            _context = context;
        }

        public bool IsInitialized { get; private set; }

        public IReadOnlyList<TrackedEvent> Events
        {
            get
            {
                lock (_events)
                {
                    return _events.ToArray();
                }
            }
        }

        public void Initialize()
        {
            IsInitialized = true;
            Logger.Debug("Analytics started for {0}", _context?.PackageName);
        }

        public Task SetEnabledAsync(NativeTrackerEnabled enabled)
        {
            _enabled = enabled;
            Logger.Debug("Analytics collection: {0}", enabled);
            return Task.CompletedTask;
        }

        public void TrackEvent(string eventName, IDictionary<string, string> eventData)
        {
            if (!IsInitialized || _enabled != NativeTrackerEnabled.Enabled)
                return;

            lock (_events)
            {
                _events.Add(new TrackedEvent(eventName, new Dictionary<string, string>(eventData ?? new Dictionary<string, string>()), DateTime.UtcNow));
            }
            Logger.Trace("Analytics event {0}", eventName);
        }

        public class TrackedEvent
        {
            public TrackedEvent(string name, IReadOnlyDictionary<string, string> data, DateTime time)
            {
                Name = name;
                Data = data;
                Time = time;
            }

            public string Name { get; }
            public IReadOnlyDictionary<string, string> Data { get; }
            public DateTime Time { get; }
        }
    }
}
