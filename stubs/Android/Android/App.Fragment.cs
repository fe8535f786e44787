// Stand-in for Android: platform fragments (Android.App.Fragment): transactions add, replace and remove them in their containers and run their lifecycle with the activity's.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        internal enum State { Initial, Created, Started, Resumed }
        internal State state;

        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Activity Activity { get; internal set; }
        public Context Context => Activity;
        public FragmentManager FragmentManager { get; internal set; }
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public View View { get; private set; }
        public bool IsAdded => Activity != null;
        public bool IsResumed => state == State.Resumed;
        public bool IsVisible => IsAdded && View != null && View.IsShown;
        public Android.Content.Res.Resources Resources => Activity?.Resources ?? Android.Content.Res.Resources.Instance;
        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }

        internal void MoveTo(State target, ViewGroup container)
        {
            if (state == State.Initial && target > State.Initial)
            {
                OnAttach(Activity);
                OnCreate(null);
                View = OnCreateView(Activity.LayoutInflater, container, null);
                if (View != null)
                {
                    container?.AddView(View);
                    OnViewCreated(View, null);
                }
                OnActivityCreated(null);
                state = State.Created;
            }
            if (state == State.Created && target >= State.Started) { OnStart(); state = State.Started; }
            if (state == State.Started && target == State.Resumed) { OnResume(); state = State.Resumed; }
            if (state == State.Resumed && target < State.Resumed) { OnPause(); state = State.Started; }
            if (state == State.Started && target < State.Started) { OnStop(); state = State.Created; }
            if (state == State.Created && target == State.Initial)
            {
                if (View != null)
                {
                    OnDestroyView();
                    (View.Parent as ViewGroup)?.RemoveView(View);
                    View = null;
                }
                OnDestroy();
                OnDetach();
                Activity = null;
                state = State.Initial;
            }
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<Fragment> added = new List<Fragment>();
        internal FragmentManager(Activity activity) { this.activity = activity; }

        public IList<Fragment> Fragments => added.ToList();
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentById(int id) => added.LastOrDefault(f => f.Id == id);
        public T FindFragmentById<T>(int id) where T : Fragment => FindFragmentById(id) as T;
        public Fragment FindFragmentByTag(string tag) => added.LastOrDefault(f => f.Tag == tag);
        public T FindFragmentByTag<T>(string tag) where T : Fragment => FindFragmentByTag(tag) as T;
        /// <summary>
        /// Returns true without running the transactions that Commit has posted. Android runs them
        /// at once and returns whether there were any.
        /// </summary>
        public bool ExecutePendingTransactions() => true;

        Fragment.State Target => activity.state switch
        {
            Activity.State.Resumed => Fragment.State.Resumed,
            Activity.State.Started or Activity.State.Paused => Fragment.State.Started,
            Activity.State.Created or Activity.State.Stopped => Fragment.State.Created,
            _ => Fragment.State.Initial,
        };

        /// <summary>Adds the fragment; one from a layout's &lt;fragment&gt; element (inLayout) has no container: its view is placed by the inflater.</summary>
        internal void Add(int containerId, Fragment fragment, string tag, bool inLayout = false)
        {
            fragment.Activity = activity;
            fragment.FragmentManager = this;
            fragment.Id = containerId;
            fragment.Tag = tag;
            added.Add(fragment);
            var container = containerId == 0 || inLayout ? null : activity.FindViewById(containerId) as ViewGroup;
            fragment.MoveTo(Target == Fragment.State.Initial ? Fragment.State.Created : Target, container);
        }

        internal void Remove(Fragment fragment)
        {
            if (!added.Remove(fragment)) return;
            fragment.MoveTo(Fragment.State.Initial, null);
        }

        internal void Replace(int containerId, Fragment fragment, string tag)
        {
            foreach (var f in added.Where(f => f.Id == containerId).ToList()) Remove(f);
            Add(containerId, fragment, tag);
        }

        /// <summary>The activity's lifecycle moved: its fragments follow.</summary>
        internal void Dispatch()
        {
            var target = Target;
            foreach (var f in added.ToList()) f.MoveTo(target, null);
            if (target == Fragment.State.Initial) added.Clear();
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> ops = new List<Action>();
        bool committed;
        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { ops.Add(() => manager.Add(containerViewId, fragment, tag)); return this; }
        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { ops.Add(() => manager.Replace(containerViewId, fragment, tag)); return this; }
        public FragmentTransaction Remove(Fragment fragment) { ops.Add(() => manager.Remove(fragment)); return this; }
        /// <summary>
        /// The name is ignored and nothing is recorded, so a back press does not undo the
        /// transaction as it would on Android.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetTransition(int transit) => this;

        void Run() { foreach (var op in ops) op(); }
        /// <summary>Runs on the main loop, as Android does.</summary>
        public int Commit()
        {
            if (committed) throw new Java.Lang.IllegalStateException("commit already called");
            committed = true;
            new Handler(Looper.MainLooper).Post(Run);
            // Always 0 here. Android returns the back-stack entry id when AddToBackStack was
            // called, and a negative number otherwise.
            return 0;
        }
        public int CommitAllowingStateLoss() => Commit();
        /// <summary>
        /// Neither a second commit nor an earlier AddToBackStack throws here, unlike Android.
        /// </summary>
        public void CommitNow() { committed = true; Run(); }
        public void CommitNowAllowingStateLoss() => CommitNow();
    }
}
