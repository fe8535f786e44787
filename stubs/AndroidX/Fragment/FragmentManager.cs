// Stand-in for AndroidX: androidx.fragment.app.FragmentManager (added fragments, back stack, lifecycle of its fragments).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/FragmentManager")]
    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        readonly FragmentActivity hostActivity;
        readonly List<Fragment> added = new List<Fragment>();
        readonly List<Fragment> detached = new List<Fragment>();
        readonly List<Fragment> retained = new List<Fragment>();
        readonly List<BackStackRecord> backStack = new List<BackStackRecord>();
        readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
        readonly List<IOnBackStackChangedListener> backStackListeners = new List<IOnBackStackChangedListener>();
        readonly List<(FragmentLifecycleCallbacks callbacks, bool recursive)> lifecycleCallbacks = new List<(FragmentLifecycleCallbacks, bool)>();
        int state;
        bool executing;
        bool scheduled;
        int nextBackStackId;

        internal FragmentManager(FragmentActivity host) { hostActivity = host; }
        internal FragmentManager(Fragment parent) { ParentFragment = parent; }

        internal FragmentActivity HostActivity => hostActivity ?? ParentFragment?.Activity;
        internal Fragment ParentFragment { get; }

        /// <summary>The fragments added to this manager, in the order they were added.</summary>
        public IList<Fragment> Fragments => added.ToList();

        public int BackStackEntryCount => backStack.Count;
        public bool IsDestroyed => state < 0;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentById(int id) =>
            added.LastOrDefault(f => f.Id == id) ?? detached.LastOrDefault(f => f.Id == id) ?? retained.LastOrDefault(f => f.Id == id) ?? backStack.SelectMany(r => r.Ops).Select(o => o.Fragment).LastOrDefault(f => f.Id == id);

        public Fragment FindFragmentByTag(string tag) =>
            tag == null ? null : added.LastOrDefault(f => f.Tag == tag) ?? detached.LastOrDefault(f => f.Tag == tag) ?? retained.LastOrDefault(f => f.Tag == tag) ?? backStack.SelectMany(r => r.Ops).Select(o => o.Fragment).LastOrDefault(f => f.Tag == tag);

        public T FindFragmentById<T>(int id) where T : Fragment => FindFragmentById(id) as T;
        public T FindFragmentByTag<T>(string tag) where T : Fragment => FindFragmentByTag(tag) as T;

        public IBackStackEntry GetBackStackEntryAt(int index) => backStack[index];

        public void AddOnBackStackChangedListener(IOnBackStackChangedListener listener) => backStackListeners.Add(listener);
        public void RemoveOnBackStackChangedListener(IOnBackStackChangedListener listener) => backStackListeners.Remove(listener);

        public event EventHandler BackStackChanged;

        public void RegisterFragmentLifecycleCallbacks(FragmentLifecycleCallbacks cb, bool recursive) => lifecycleCallbacks.Add((cb, recursive));
        public void UnregisterFragmentLifecycleCallbacks(FragmentLifecycleCallbacks cb) => lifecycleCallbacks.RemoveAll(c => c.callbacks == cb);

        public void PopBackStack() => Enqueue(() => PopBackStackState(null, -1, 0));
        public void PopBackStack(string name, int flags) => Enqueue(() => PopBackStackState(name, -1, flags));
        /// <summary>
        /// A negative id pops the top entry here. AndroidX throws IllegalArgumentException for a
        /// negative id.
        /// </summary>
        public void PopBackStack(int id, int flags) => Enqueue(() => PopBackStackState(null, id, flags));

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            return PopBackStackState(null, -1, 0);
        }

        public bool PopBackStackImmediate(string name, int flags)
        {
            ExecutePendingTransactions();
            return PopBackStackState(name, -1, flags);
        }

        public bool PopBackStackImmediate(int id, int flags)
        {
            ExecutePendingTransactions();
            return PopBackStackState(null, id, flags);
        }

        /// <summary>Runs the committed transactions that have not run yet.</summary>
        public bool ExecutePendingTransactions()
        {
            // A nested call just returns false here. AndroidX throws IllegalStateException when
            // transactions are already executing.
            if (executing)
            {
                return false;
            }
            var didSomething = false;
            executing = true;
            try
            {
                while (pending.Count > 0)
                {
                    var transaction = pending[0];
                    pending.RemoveAt(0);
                    transaction.Run();
                    didSomething = true;
                }
            }
            finally
            {
                executing = false;
            }
            return didSomething;
        }

        internal void Enqueue(FragmentTransaction transaction)
        {
            pending.Add(transaction);
            ScheduleCommit();
        }

        void Enqueue(Action action) => Enqueue(new FragmentTransaction(this, action));

        void ScheduleCommit()
        {
            if (scheduled)
            {
                return;
            }
            scheduled = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                scheduled = false;
                ExecutePendingTransactions();
            });
        }

        internal int AddToBackStack(BackStackRecord record)
        {
            record.Id = nextBackStackId++;
            backStack.Add(record);
            ReportBackStackChanged();
            return record.Id;
        }

        bool PopBackStackState(string name, int id, int flags)
        {
            if (backStack.Count == 0)
            {
                return false;
            }
            var index = backStack.Count - 1;
            if (name != null || id >= 0)
            {
                index = backStack.FindLastIndex(r => name != null ? r.Name == name : r.Id == id);
                if (index < 0)
                {
                    return false;
                }
                // With the inclusive flag, only entries down to the last match are popped.
                // AndroidX also pops the matching entries directly beneath it.
                if ((flags & PopBackStackInclusive) == 0)
                {
                    index++;
                }
                if (index >= backStack.Count)
                {
                    return false;
                }
            }
            while (backStack.Count > index)
            {
                var record = backStack[backStack.Count - 1];
                backStack.RemoveAt(backStack.Count - 1);
                record.Reverse();
            }
            ReportBackStackChanged();
            return true;
        }

        void ReportBackStackChanged()
        {
            foreach (var listener in backStackListeners.ToList())
            {
                listener.OnBackStackChanged();
            }
            BackStackChanged?.Invoke(this, EventArgs.Empty);
        }

        internal bool IsAdded(Fragment fragment) => added.Contains(fragment);

        internal void AddFragment(Fragment fragment)
        {
            retained.Remove(fragment);
            if (added.Contains(fragment))
            {
                throw new Java.Lang.IllegalStateException("Fragment already added: " + fragment);
            }
            fragment.HostManager = this;
            fragment.IsRemoving = false;
            fragment.IsDetached = false;
            added.Add(fragment);
            fragment.MoveToState(Math.Max(state, Fragment.StateInitializing));
        }

        /// <summary>Takes the fragment out; one kept for the back stack only loses its view, the others are destroyed.</summary>
        internal void RemoveFragment(Fragment fragment, bool keepForBackStack = false)
        {
            if (detached.Remove(fragment))
            {
                fragment.IsDetached = false;
            }
            else if (!added.Remove(fragment) && !retained.Remove(fragment))
            {
                return;
            }
            fragment.IsRemoving = true;
            if (keepForBackStack)
            {
                retained.Add(fragment);
                fragment.MoveToState(Math.Min(fragment.State, Fragment.StateCreated));
            }
            else
            {
                fragment.MoveToState(Fragment.StateInitializing);
            }
        }

        internal void DetachFragment(Fragment fragment)
        {
            if (fragment.IsDetached)
            {
                return;
            }
            fragment.IsDetached = true;
            added.Remove(fragment);
            detached.Add(fragment);
            fragment.MoveToState(Math.Min(fragment.State, Fragment.StateCreated));
        }

        internal void AttachFragment(Fragment fragment)
        {
            if (!fragment.IsDetached)
            {
                return;
            }
            fragment.IsDetached = false;
            fragment.HostManager = this;
            detached.Remove(fragment);
            added.Add(fragment);
            fragment.MoveToState(state);
        }

        internal void ShowFragment(Fragment fragment, bool show)
        {
            if (fragment.IsHidden == !show)
            {
                return;
            }
            fragment.IsHidden = !show;
            if (fragment.View != null)
            {
                fragment.View.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
            }
            fragment.OnHiddenChanged(!show);
        }

        internal IEnumerable<Fragment> FragmentsIn(int containerId) => added.Where(f => f.ContainerId == containerId).ToList();

        /// <summary>The container view with this id: in the parent fragment's view, else in the activity.</summary>
        internal ViewGroup FindContainer(int containerId, ViewGroup known = null)
        {
            if (known != null && known.Id == containerId)
            {
                return known;
            }
            View found = ParentFragment != null ? ParentFragment.View?.FindViewById(containerId) : HostActivity?.FindViewById(containerId);
            // For a child manager, a missing or non-ViewGroup container gives null here and the
            // view is simply not added. AndroidX throws in both cases.
            if (found == null && ParentFragment == null)
            {
                throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + containerId.ToString("x") + " for fragment container in " + HostActivity);
            }
            return found as ViewGroup;
        }

        /// <summary>Brings every added fragment to the host's lifecycle step.</summary>
        internal void MoveToState(int newState)
        {
            state = newState;
            var fragments = added.ToList();
            if (newState >= Fragment.StateViewCreated)
            {
                foreach (var fragment in fragments)
                {
                    fragment.MoveToState(newState);
                }
            }
            else
            {
                for (var i = fragments.Count - 1; i >= 0; i--)
                {
                    fragments[i].MoveToState(newState);
                }
            }
        }

        internal int CurrentState => state;

        internal void Destroy()
        {
            MoveToState(Fragment.StateInitializing);
            foreach (var fragment in retained.Concat(detached).ToList())
            {
                fragment.MoveToState(Fragment.StateInitializing);
            }
            retained.Clear();
            pending.Clear();
            detached.Clear();
            state = -1;
        }

        internal void DispatchLifecycle(Fragment fragment, Action<FragmentLifecycleCallbacks> call)
        {
            foreach (var (callbacks, _) in lifecycleCallbacks.ToList())
            {
                call(callbacks);
            }
            var parent = ParentFragment?.HostManager;
            while (parent != null)
            {
                foreach (var (callbacks, recursive) in parent.lifecycleCallbacks.ToList())
                {
                    if (recursive)
                    {
                        call(callbacks);
                    }
                }
                parent = parent.ParentFragment?.HostManager;
            }
        }

        internal bool HandleBackPressed()
        {
            // Here the child manager of any started fragment may take the back press, latest added
            // first. AndroidX only asks the child manager of the primary navigation fragment.
            foreach (var fragment in added.AsEnumerable().Reverse())
            {
                if (fragment.State >= Fragment.StateStarted && fragment.ChildFragmentManagerIfCreated?.HandleBackPressed() == true)
                {
                    return true;
                }
            }
            return PopBackStackImmediate();
        }

        internal void DispatchActivityResult(int requestCode, int resultCode, Intent data)
        {
            foreach (var fragment in added.ToList())
            {
                fragment.OnActivityResult(requestCode, resultCode, data);
            }
        }

        public interface IOnBackStackChangedListener : IJavaObject
        {
            void OnBackStackChanged();
        }

        public interface IBackStackEntry : IJavaObject
        {
            int Id { get; }
            string Name { get; }
        }

        /// <summary>Receives the lifecycle steps of the fragments of a manager (and of their children when registered recursively).</summary>
        public abstract class FragmentLifecycleCallbacks : Java.Lang.Object
        {
            public virtual void OnFragmentAttached(FragmentManager fm, Fragment f, Context context) { }
            public virtual void OnFragmentCreated(FragmentManager fm, Fragment f, Bundle savedInstanceState) { }
            public virtual void OnFragmentViewCreated(FragmentManager fm, Fragment f, View v, Bundle savedInstanceState) { }
            public virtual void OnFragmentStarted(FragmentManager fm, Fragment f) { }
            public virtual void OnFragmentResumed(FragmentManager fm, Fragment f) { }
            public virtual void OnFragmentPaused(FragmentManager fm, Fragment f) { }
            public virtual void OnFragmentStopped(FragmentManager fm, Fragment f) { }
            public virtual void OnFragmentViewDestroyed(FragmentManager fm, Fragment f) { }
            public virtual void OnFragmentDestroyed(FragmentManager fm, Fragment f) { }
            public virtual void OnFragmentDetached(FragmentManager fm, Fragment f) { }
        }
    }

    /// <summary>A committed transaction kept on the back stack so that it can be reversed.</summary>
    internal sealed class BackStackRecord : Java.Lang.Object, FragmentManager.IBackStackEntry
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<FragmentTransaction.Op> Ops { get; } = new List<FragmentTransaction.Op>();
        public FragmentManager Manager { get; set; }

        public void Reverse()
        {
            for (var i = Ops.Count - 1; i >= 0; i--)
            {
                var op = Ops[i];
                switch (op.Kind)
                {
                    case FragmentTransaction.OpKind.Add:
                        Manager.RemoveFragment(op.Fragment);
                        break;
                    case FragmentTransaction.OpKind.Remove:
                        op.Fragment.ContainerId = op.ContainerId;
                        Manager.AddFragment(op.Fragment);
                        break;
                    case FragmentTransaction.OpKind.Hide:
                        Manager.ShowFragment(op.Fragment, true);
                        break;
                    case FragmentTransaction.OpKind.Show:
                        Manager.ShowFragment(op.Fragment, false);
                        break;
                    case FragmentTransaction.OpKind.Detach:
                        Manager.AttachFragment(op.Fragment);
                        break;
                    case FragmentTransaction.OpKind.Attach:
                        Manager.DetachFragment(op.Fragment);
                        break;
                }
            }
        }
    }
}
