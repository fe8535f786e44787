/*
 * Tells the native tracker whether tracking is Enabled, OptedOut or Disabled by combining the
 * tracking-support switch with the user's analytics consent setting. Consent is read at
 * construction and updated from each change notification for that key, and every update pushes the
 * combined state again.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Extensions;
using CyveZo.App.Tracking;


namespace Gandalf.Services.Tracking
{
    public class TrackingEnabledService : ITrackingEnabledService, IDisposable
    {
        /// <summary>
        /// Constructor - must not be null
        /// </summary>
        /// <param name="persistenceManager"></param>
        /// <param name="tracker"></param>
        public TrackingEnabledService(Persistence.IPersistenceManager persistenceManager, INativeTracker tracker)
        {
            if (persistenceManager == null)
            {
                throw new ArgumentNullException("persistenceManager");
            }
            _persistenceManager = persistenceManager;
            _nativeTracker = tracker;
            _persistenceManager.OnUserSettingChanged += OnUserSettingChanged;

            // The initial consent comes from persisted settings, and the native tracker is set up
            // from it on the next line.
            IsAccepted = _persistenceManager.GetUserSettingAsBool("settings.cloud.isAnalyticsAvaliable");

            UpdateTrackingEnabled();
        }

        private async Task UpdateTrackingEnabled()
        {
            // If IsEnabled is false the result is Disabled regardless of consent; if it is true,
            // accepted consent gives Enabled and declined consent gives OptedOut.
            NativeTrackerEnabled isEnabled = IsEnabled ? IsAccepted ? NativeTrackerEnabled.Enabled : NativeTrackerEnabled.OptedOut : NativeTrackerEnabled.Disabled;
            await _nativeTracker.SetEnabledAsync(isEnabled);
        }

        private void OnUserSettingChanged(object sender, Persistence.UserSettingsChangedEventArgs e)
        {
            // Null args, deletions, other keys and non-bool values are ignored; after a deletion
            // the last known consent is kept.
            if (e != null && !e.IsDeleted && e.PreferenceName == "settings.cloud.isAnalyticsAvaliable" && e.Value is bool)
            {
                IsAccepted = (bool)e.Value;
                UpdateTrackingEnabled();
            }
        }
        public void Dispose()
        {
            _persistenceManager.OnUserSettingChanged -= OnUserSettingChanged;
        }

        /// <summary>
        /// Evaluated on every read, not cached.
        /// </summary>
        public bool IsEnabled { get { return TrackingSupportExtensions.IsTrackingEnabled(); } }
        public bool IsAccepted { get; private set; }

        private readonly Persistence.IPersistenceManager _persistenceManager;
        private readonly INativeTracker _nativeTracker;
    }
}
