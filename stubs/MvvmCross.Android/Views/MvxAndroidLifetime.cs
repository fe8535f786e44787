// Stand-in for MvvmCross: the top activity and activity lifetime events, the Android main-thread dispatcher and the view dispatcher.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }
}

namespace MvvmCross.Platforms.Android.LifeCycle
{
    public interface IMvxAndroidActivityLifetimeListener
    {
        event EventHandler<MvxActivityEventArgs> ActivityCreated;
        event EventHandler<MvxActivityEventArgs> ActivityStarted;
        event EventHandler<MvxActivityEventArgs> ActivityResumed;
        event EventHandler<MvxActivityEventArgs> ActivityDestroyed;

        IReadOnlyList<Activity> Activities { get; }
    }

    public class MvxActivityEventArgs : EventArgs
    {
        public MvxActivityEventArgs(Activity activity, Bundle bundle = null)
        {
            Activity = activity;
            Bundle = bundle;
        }

        public Activity Activity { get; }
        public Bundle Bundle { get; }
    }

    /// <summary>Follows the application's activities: the live ones in start order, and the one on top.</summary>
    public class MvxAndroidLifetimeMonitor : Java.Lang.Object, Application.IActivityLifecycleCallbacks, IMvxAndroidCurrentTopActivity, IMvxAndroidActivityLifetimeListener
    {
        private readonly List<Activity> _activities = new List<Activity>();
        private Activity _resumed;

        public event EventHandler<MvxActivityEventArgs> ActivityCreated;
        public event EventHandler<MvxActivityEventArgs> ActivityStarted;
        public event EventHandler<MvxActivityEventArgs> ActivityResumed;
        public event EventHandler<MvxActivityEventArgs> ActivityDestroyed;

        /// <summary>The resumed activity, else the newest live one that is not finishing.</summary>
        public Activity Activity
        {
            get
            {
                lock (_activities)
                {
                    if (_resumed != null && !_resumed.IsFinishing && !_resumed.IsDestroyed)
                        return _resumed;
                    return _activities.LastOrDefault(a => !a.IsFinishing && !a.IsDestroyed) ?? _activities.LastOrDefault();
                }
            }
        }

        public IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (_activities)
                {
                    return _activities.ToList();
                }
            }
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            lock (_activities)
            {
                _activities.Remove(activity);
                _activities.Add(activity);
            }
            ActivityCreated?.Invoke(this, new MvxActivityEventArgs(activity, savedInstanceState));
        }

        public void OnActivityStarted(Activity activity) => ActivityStarted?.Invoke(this, new MvxActivityEventArgs(activity));

        public void OnActivityResumed(Activity activity)
        {
            lock (_activities)
            {
                _resumed = activity;
            }
            ActivityResumed?.Invoke(this, new MvxActivityEventArgs(activity));
        }

        public void OnActivityPaused(Activity activity)
        {
            lock (_activities)
            {
                if (_resumed == activity)
                    _resumed = null;
            }
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
            lock (_activities)
            {
                _activities.Remove(activity);
                if (_resumed == activity)
                    _resumed = null;
            }
            ActivityDestroyed?.Invoke(this, new MvxActivityEventArgs(activity));
        }
    }
}

namespace MvvmCross.Platforms.Android
{

    public static class MvxJavaObjectExtensions
    {
        /// <summary>An activity is alive until it is finishing or destroyed.</summary>
        public static bool IsActivityAlive(this Activity activity) => activity != null && !activity.IsFinishing && !activity.IsDestroyed;
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>Posts work to the Android main looper; work asked for on the main thread runs at once.</summary>
    public abstract class MvxAndroidMainThreadDispatcher : MvxMainThreadAsyncDispatcher
    {
        private readonly Handler _handler = new Handler(Looper.MainLooper);

        public override bool IsOnMainThread => Looper.MyLooper() == Looper.MainLooper;

        public override bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            if (IsOnMainThread)
                ExceptionMaskedAction(action, maskExceptions);
            else
                _handler.Post(() => ExceptionMaskedAction(action, maskExceptions));
            return true;
        }
    }

    /// <summary>The default view dispatcher: hands requests and hints to the presenter on the main thread.</summary>
    public class MvxAndroidViewDispatcher : MvxAndroidMainThreadDispatcher, IMvxViewDispatcher
    {
        private readonly IMvxAndroidViewPresenter _presenter;

        public MvxAndroidViewDispatcher(IMvxAndroidViewPresenter presenter)
        {
            _presenter = presenter;
        }

        public async Task<bool> ShowViewModel(MvxViewModelRequest request)
        {
            var shown = false;
            await ExecuteOnMainThreadAsync(async () => shown = await _presenter.Show(request)).ConfigureAwait(false);
            return shown;
        }

        public async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            var changed = false;
            await ExecuteOnMainThreadAsync(async () => changed = await _presenter.ChangePresentation(hint)).ConfigureAwait(false);
            return changed;
        }
    }
}
