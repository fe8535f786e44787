/*
 * Forwards Android activity lifecycle events to an app-state manager that is held only weakly, so
 * these callbacks do not keep it alive. Activity start and stop become OnResume and OnSleep, and
 * resume and pause become OnFocus and OnLostFocus. Create, destroy and save-state events are
 * ignored. Once the manager has been collected, every event is silently dropped.
 */
using System;
using Android.App;
using Android.OS;
using CyveZo.App.Model.Managers;

namespace CyveZo.App.Model.Droid.Managers
{
    public class AppStateActivityLifecycleCallbacks : Java.Lang.Object, Android.App.Application.IActivityLifecycleCallbacks
    {
        private readonly WeakReference<IAppStateManager> _appStateManager;

        public AppStateActivityLifecycleCallbacks(IAppStateManager appStateManager)
        {
            // Null is rejected here, so a failed TryGetTarget later can only mean the manager was
            // collected.
            this._appStateManager = new WeakReference<IAppStateManager>(appStateManager ?? throw new ArgumentNullException(nameof(appStateManager)));
        }

        #region IActivityLifecycleCallbacks

        public virtual void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            // NOP
        }

        public virtual void OnActivityDestroyed(Activity activity)
        {
            // NOP
        }

        public virtual void OnActivityPaused(Activity activity)
        {
            // Without a live target the event is skipped rather than raising an error.
            if (this._appStateManager.TryGetTarget(out IAppStateManager appStateManager))
            {
                appStateManager.OnLostFocus();
            }
        }

        public virtual void OnActivityResumed(Activity activity)
        {
            if (this._appStateManager.TryGetTarget(out IAppStateManager appStateManager))
            {
                appStateManager.OnFocus();
            }
        }

        public virtual void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
            // NOP
        }

        /// <summary>
        /// This fires for each activity, so with several activities the manager gets one call per
        /// activity and must count them itself.
        /// </summary>
        public virtual void OnActivityStarted(Activity activity)
        {
            if (this._appStateManager.TryGetTarget(out IAppStateManager appStateManager))
            {
                appStateManager.OnResume();
            }
        }

        public virtual void OnActivityStopped(Activity activity)
        {
            if (this._appStateManager.TryGetTarget(out IAppStateManager appStateManager))
            {
                appStateManager.OnSleep();
            }
        }
        #endregion
    }
}
