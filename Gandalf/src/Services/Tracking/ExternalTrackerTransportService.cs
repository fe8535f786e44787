/*
 * Adds app-focus handling to ExternalTrackerTransport by running the base transport's ExecuteAsync
 * each time the app gains focus.
 */
using System;
using CyveZo.App.Tracking.External.Persistence;
using CyveZo.App.Model.Managers;
using CyveZo.App.Tracking;


namespace Gandalf.Services.Tracking
{
    public class ExternalTrackerTransportService : ExternalTrackerTransport, IExternalTrackerTransportService
    {
        readonly IAppStateManager _appStateManager;

        public ExternalTrackerTransportService(IEventPersistence eventPersistence, INativeTracker nativeTracker, IAppStateManager appStateManager)
            : base(eventPersistence, nativeTracker)
        {
            if (appStateManager == null)
            {
                throw new ArgumentNullException("appStateManager");
            }

            _appStateManager = appStateManager;

            _appStateManager.AppStateChanged += AppStateManager_AppStateChanged;
        }

        /// <summary>
        /// Runs only on the transition to focused: the focus flag must have changed and the app
        /// must be focused now, so losing focus or other state changes do nothing.
        /// </summary>
        protected virtual void AppStateManager_AppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            // this is placed here to avoid multiple session bug.
            if (e.IsAppFocusedChanged && _appStateManager.IsAppFocused)
                ExecuteAsync();
        }
    }
}
