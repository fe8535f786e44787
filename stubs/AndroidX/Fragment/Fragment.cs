// Stand-in for AndroidX: androidx.fragment.app.Fragment (lifecycle driven by its FragmentManager).
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Lifecycle;

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/Fragment")]
    public class Fragment : Java.Lang.Object, ILifecycleOwner
    {
        // Lifecycle steps, in order; a fragment is moved up or down through them by its manager.
        internal const int StateInitializing = 0, StateAttached = 1, StateCreated = 2, StateViewCreated = 3, StateStarted = 4, StateResumed = 5;

        internal int State;
        internal FragmentManager HostManager;
        internal int ContainerId;
        internal ViewGroup ContainerView;
        FragmentManager childFragmentManager;
        readonly LifecycleRegistry lifecycle;
        bool menuVisible = true;

        public Fragment()
        {
            lifecycle = new LifecycleRegistry(this);
        }

        public Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            lifecycle = new LifecycleRegistry(this);
        }

        public static Fragment Instantiate(Context context, string fname) => Instantiate(context, fname, null);

        /// <summary>Creates a fragment from its Java class name (lower-cased namespace and class name, or its [Register] name).</summary>
        public static Fragment Instantiate(Context context, string fname, Bundle args)
        {
            // AndroidX loads the class by name through the class loader. This stub searches the
            // loaded assemblies, and the first matching type wins.
            var type = FindType(fname) ?? throw new InstantiationException("Unable to instantiate fragment " + fname + ": class not found");
            var fragment = type.GetConstructor(Type.EmptyTypes) != null
                ? (Fragment)Activator.CreateInstance(type)
                : (Fragment)Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            if (args != null)
            {
                fragment.Arguments = args;
            }
            return fragment;
        }

        static Type FindType(string javaName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                {
                    if (!typeof(Fragment).IsAssignableFrom(type) || type.IsAbstract)
                    {
                        continue;
                    }
                    var register = type.GetCustomAttributes(typeof(RegisterAttribute), false).OfType<RegisterAttribute>().FirstOrDefault();
                    if (register != null && (register.Name == javaName || register.Name.Replace('/', '.') == javaName))
                    {
                        return type;
                    }
                    if (string.Equals(type.FullName?.Replace('+', '.'), javaName, StringComparison.OrdinalIgnoreCase))
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        public class InstantiationException : Java.Lang.RuntimeException
        {
            public InstantiationException(string message) : base(message) { }
        }

        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public View View { get; internal set; }
        public virtual bool UserVisibleHint { get; set; } = true;
        public virtual Java.Lang.Object EnterTransition { get; set; }
        public virtual Java.Lang.Object ExitTransition { get; set; }
        public virtual Java.Lang.Object ReturnTransition { get; set; }

        public FragmentActivity Activity => HostManager?.HostActivity;
        public Context Context => HostManager?.HostActivity;
        public Fragment ParentFragment => HostManager?.ParentFragment;
        public FragmentManager FragmentManager => HostManager;
        public FragmentManager ParentFragmentManager => HostManager ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not associated with a fragment manager.");

        public FragmentManager ChildFragmentManager
        {
            get
            {
                if (childFragmentManager == null)
                {
                    childFragmentManager = new FragmentManager(this);
                    childFragmentManager.MoveToState(ChildStateFor(State));
                }
                return childFragmentManager;
            }
        }

        internal FragmentManager ChildFragmentManagerIfCreated => childFragmentManager;

        public Resources Resources => RequireContext().Resources;
        public LayoutInflater LayoutInflater => LayoutInflater.From(RequireContext());
        public global::AndroidX.Lifecycle.Lifecycle Lifecycle => lifecycle;

        /// <summary>
        /// A detached fragment stays at StateCreated and is not marked removing, so it counts as
        /// added here. In AndroidX a detached fragment is not added.
        /// </summary>
        public bool IsAdded => HostManager != null && State >= StateAttached && !IsRemoving;
        public bool IsDetached { get; internal set; }
        public bool IsRemoving { get; internal set; }
        public bool IsHidden { get; internal set; }
        public bool IsResumed => State >= StateResumed;
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;
        public bool IsMenuVisible => menuVisible;

        public Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.");
        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => RequireContext().GetString(resId, formatArgs);

        public virtual void SetMenuVisibility(bool menuVisible) { this.menuVisible = menuVisible; }

        public void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().StartActivityForResult(intent, requestCode);
        public void RequestPermissions(string[] permissions, int requestCode) => ActivityCompatRequest(permissions, requestCode);

        void ActivityCompatRequest(string[] permissions, int requestCode)
        {
            var activity = RequireActivity();
            activity.RequestPermissionsFromFragment(this, permissions, requestCode);
        }

        // Lifecycle callbacks, called by the fragment manager in order.
        public virtual void OnAttach(Context context) { }
        [Obsolete]
        public virtual void OnAttach(Android.App.Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        [Obsolete]
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual Android.Views.Animations.Animation OnCreateAnimation(int transit, bool enter, int nextAnim) => null;
        public virtual LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState) => LayoutInflater.From(RequireContext());

        static int ChildStateFor(int parentState) => parentState >= StateViewCreated ? parentState : Math.Min(parentState, StateCreated);

        /// <summary>Moves this fragment up or down to the target step, calling the lifecycle methods on the way.</summary>
        internal void MoveToState(int target)
        {
            while (State < target)
            {
                switch (State)
                {
                    case StateInitializing:
                        State = StateAttached;
                        OnAttach(Context);
#pragma warning disable CS0612
                        // Both overloads are always called here, even when Activity is null. In
                        // AndroidX only the base OnAttach(Context) calls the Activity overload,
                        // and only when there is a host activity.
                        OnAttach(Activity);
#pragma warning restore CS0612
                        HostManager.DispatchLifecycle(this, c => c.OnFragmentAttached(HostManager, this, Context));
                        break;
                    case StateAttached:
                        State = StateCreated;
                        // Every savedInstanceState passed on by this stub is null, here and in the
                        // view callbacks. AndroidX passes the state saved before the fragment was
                        // recreated.
                        OnCreate(null);
                        lifecycle.HandleLifecycleEvent(global::AndroidX.Lifecycle.Lifecycle.Event.OnCreateEvent);
                        childFragmentManager?.MoveToState(StateCreated);
                        HostManager.DispatchLifecycle(this, c => c.OnFragmentCreated(HostManager, this, null));
                        break;
                    case StateCreated:
                        State = StateViewCreated;
                        CreateView();
                        break;
                    case StateViewCreated:
                        State = StateStarted;
                        OnStart();
                        lifecycle.HandleLifecycleEvent(global::AndroidX.Lifecycle.Lifecycle.Event.OnStartEvent);
                        childFragmentManager?.MoveToState(StateStarted);
                        HostManager.DispatchLifecycle(this, c => c.OnFragmentStarted(HostManager, this));
                        break;
                    case StateStarted:
                        State = StateResumed;
                        OnResume();
                        lifecycle.HandleLifecycleEvent(global::AndroidX.Lifecycle.Lifecycle.Event.OnResumeEvent);
                        childFragmentManager?.MoveToState(StateResumed);
                        HostManager.DispatchLifecycle(this, c => c.OnFragmentResumed(HostManager, this));
                        break;
                }
            }
            while (State > target)
            {
                switch (State)
                {
                    case StateResumed:
                        childFragmentManager?.MoveToState(StateStarted);
                        OnPause();
                        lifecycle.HandleLifecycleEvent(global::AndroidX.Lifecycle.Lifecycle.Event.OnPauseEvent);
                        State = StateStarted;
                        HostManager.DispatchLifecycle(this, c => c.OnFragmentPaused(HostManager, this));
                        break;
                    case StateStarted:
                        childFragmentManager?.MoveToState(StateViewCreated);
                        OnStop();
                        lifecycle.HandleLifecycleEvent(global::AndroidX.Lifecycle.Lifecycle.Event.OnStopEvent);
                        State = StateViewCreated;
                        HostManager.DispatchLifecycle(this, c => c.OnFragmentStopped(HostManager, this));
                        break;
                    case StateViewCreated:
                        childFragmentManager?.MoveToState(StateCreated);
                        DestroyView();
                        State = StateCreated;
                        break;
                    case StateCreated:
                        childFragmentManager?.MoveToState(StateInitializing);
                        OnDestroy();
                        lifecycle.HandleLifecycleEvent(global::AndroidX.Lifecycle.Lifecycle.Event.OnDestroyEvent);
                        State = StateAttached;
                        HostManager.DispatchLifecycle(this, c => c.OnFragmentDestroyed(HostManager, this));
                        break;
                    case StateAttached:
                        OnDetach();
                        State = StateInitializing;
                        HostManager.DispatchLifecycle(this, c => c.OnFragmentDetached(HostManager, this));
                        break;
                }
            }
        }

        void CreateView()
        {
            var container = ContainerId != 0 ? HostManager.FindContainer(ContainerId, ContainerView) : null;
            var inflater = OnGetLayoutInflater(null);
            View = OnCreateView(inflater, container, null);
            if (View != null)
            {
                if (IsHidden)
                {
                    View.Visibility = ViewStates.Gone;
                }
                if (container != null && View.Parent == null)
                {
                    container.AddView(View);
                }
                OnViewCreated(View, null);
                HostManager.DispatchLifecycle(this, c => c.OnFragmentViewCreated(HostManager, this, View, null));
            }
#pragma warning disable CS0612
            OnActivityCreated(null);
#pragma warning restore CS0612
            childFragmentManager?.MoveToState(StateViewCreated);
            OnViewStateRestored(null);
            OnViewAttached();
        }

        void DestroyView()
        {
            OnDestroyView();
            if (View?.Parent is ViewGroup parent)
            {
                parent.RemoveView(View);
            }
            HostManager.DispatchLifecycle(this, c => c.OnFragmentViewDestroyed(HostManager, this));
            OnViewDetached();
            View = null;
        }

        // Hooks for DialogFragment, which shows its view in a dialog instead of a container.
        internal virtual void OnViewAttached() { }
        internal virtual void OnViewDetached() { }

        public override string ToString() => GetType().Name + "{" + (Tag ?? Id.ToString()) + "}";
    }
}
