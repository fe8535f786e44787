// Stand-in for MvvmCross: the Android presenter (picks the activity, fragment or dialog for a view model from its view's type and attributes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.LifeCycle;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    /// <summary>Hands the view model a presenter built to the activity that its intent starts.</summary>
    public static class MvxAndroidViewModelRequests
    {
        public const string ExtraViewModelKey = "MvxViewModelKey";
        private static readonly Dictionary<int, IMvxViewModel> Stored = new Dictionary<int, IMvxViewModel>();
        private static int _nextKey;

        public static void Store(Intent intent, IMvxViewModel viewModel)
        {
            if (viewModel == null)
                return;
            lock (Stored)
            {
                var key = ++_nextKey;
                Stored[key] = viewModel;
                intent.PutExtra(ExtraViewModelKey, key);
            }
        }

        /// <summary>The view model stored for the intent (once), or null.</summary>
        public static IMvxViewModel TakeFor(Intent intent)
        {
            var key = intent?.GetIntExtra(ExtraViewModelKey, -1) ?? -1;
            if (key < 0)
                return null;
            lock (Stored)
            {
                if (!Stored.TryGetValue(key, out var viewModel))
                    return null;
                Stored.Remove(key);
                return viewModel;
            }
        }
    }

    /// <summary>
    /// Show finds the view of the requested view model in the Android view assemblies (the view
    /// whose IMvxView&lt;TViewModel&gt; names it, or whose presentation attribute names it in
    /// ViewModelType), then presents it by its attribute: a dialog fragment is shown over the
    /// current activity; a fragment goes into FragmentContentId of its host activity (the host is
    /// started first when it is not on top, and the fragment follows once the host is created);
    /// anything else is an activity started with an intent that carries the view model. A
    /// fragment's tag (and back stack name) is its attribute's Tag, else the full name of the
    /// view model type it shows.
    /// </summary>
    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        private readonly Dictionary<Type, Func<MvxPresentationHint, Task<bool>>> _hintHandlers = new Dictionary<Type, Func<MvxPresentationHint, Task<bool>>>();
        private readonly List<(Type HostViewModelType, Type ViewType, MvxFragmentPresentationAttribute Attribute, MvxViewModelRequest Request)> _pendingFragments =
            new List<(Type, Type, MvxFragmentPresentationAttribute, MvxViewModelRequest)>();
        private readonly ConditionalWeakTable<IMvxViewModel, ShownFragment> _shownFragments = new ConditionalWeakTable<IMvxViewModel, ShownFragment>();
        private Dictionary<Type, Type> _viewsByViewModel;
        private bool _listening;

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            AndroidViewAssemblies = androidViewAssemblies?.ToList() ?? new List<Assembly>();
        }

        protected IEnumerable<Assembly> AndroidViewAssemblies { get; }

        protected virtual AppCompatActivity CurrentActivity =>
            Mvx.IoCProvider.TryResolve(out IMvxAndroidCurrentTopActivity top) ? top.Activity as AppCompatActivity : null;

        protected Context ApplicationContext =>
            Mvx.IoCProvider.TryResolve(out IMvxAndroidGlobals globals) ? globals.ApplicationContext : global::Android.App.Application.Context;

        public void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint
        {
            _hintHandlers[typeof(THint)] = hint => action((THint)hint);
        }

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            ListenToActivities();
            var viewType = GetViewType(request.ViewModelType)
                           ?? throw new KeyNotFoundException($"No view found for {request.ViewModelType?.FullName}");
            var attribute = GetPresentationAttribute(viewType, request.ViewModelType);
            switch (attribute)
            {
                case MvxDialogFragmentPresentationAttribute dialog:
                    return ShowDialogFragment(viewType, dialog, request);
                case MvxFragmentPresentationAttribute fragment:
                    return ShowFragment(viewType, fragment, request);
                default:
                    return ShowActivity(viewType, attribute as MvxActivityPresentationAttribute ?? new MvxActivityPresentationAttribute(), request);
            }
        }

        public virtual async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            for (var type = hint.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (_hintHandlers.TryGetValue(type, out var handler))
                    return await handler(hint);
            }
            switch (hint)
            {
                case MvxClosePresentationHint close:
                    return await Close(close.ViewModelToClose);
                case MvxPopPresentationHint _:
                    var manager = CurrentActivity?.SupportFragmentManager;
                    return manager != null && manager.BackStackEntryCount > 0 && manager.PopBackStackImmediate();
            }
            return false;
        }

        /// <summary>Closes the dialog, fragment or activity that shows the view model.</summary>
        public virtual async Task<bool> Close(IMvxViewModel viewModel)
        {
            if (viewModel == null)
                return false;
            foreach (var activity in LiveActivities().Reverse())
            {
                if (activity is FragmentActivity fragmentActivity)
                {
                    var (fragment, _) = FindFragment(fragmentActivity.SupportFragmentManager, viewModel);
                    if (fragment is DialogFragment dialog)
                        return CloseFragmentDialog(dialog);
                    if (fragment != null)
                        return await CloseFragment(viewModel, GetFragmentAttribute(fragment, viewModel));
                }
                if (activity is IMvxAndroidView view && ReferenceEquals(view.ViewModel, viewModel))
                    return CloseActivity(activity);
            }
            var stacked = FindStackedFragment(viewModel);
            if (stacked.Fragment != null)
                return await CloseFragment(viewModel, GetFragmentAttribute(stacked.Fragment, viewModel));
            return false;
        }

        private sealed record ShownFragment(Fragment Fragment, FragmentManager Manager);

        private MvxFragmentPresentationAttribute GetFragmentAttribute(Fragment fragment, IMvxViewModel viewModel) =>
            GetPresentationAttribute(fragment.GetType(), viewModel.GetType()) as MvxFragmentPresentationAttribute ?? new MvxFragmentPresentationAttribute();

        /// <summary>
        /// A fragment this presenter showed with a back stack entry that later fragments replaced:
        /// it is no longer among its manager's fragments but waits, created, on that entry (its tag).
        /// </summary>
        private (Fragment Fragment, FragmentManager Manager) FindStackedFragment(IMvxViewModel viewModel)
        {
            if (!_shownFragments.TryGetValue(viewModel, out var shown) || shown.Manager.IsDestroyed || shown.Fragment.Tag == null
                || !shown.Fragment.Lifecycle.CurrentState.IsAtLeast(global::AndroidX.Lifecycle.Lifecycle.State.Created))
                return (null, null);
            var onBackStack = Enumerable.Range(0, shown.Manager.BackStackEntryCount).Any(i => shown.Manager.GetBackStackEntryAt(i).Name == shown.Fragment.Tag);
            return onBackStack ? (shown.Fragment, shown.Manager) : (null, null);
        }

        protected virtual bool CloseActivity(Activity activity)
        {
            activity.Finish();
            return true;
        }

        protected virtual bool CloseFragmentDialog(DialogFragment dialog)
        {
            dialog.Dismiss();
            return true;
        }

        /// <summary>Pops the fragment's back stack entry when it is on the back stack, else removes it.</summary>
        protected virtual Task<bool> CloseFragment(IMvxViewModel viewModel, MvxFragmentPresentationAttribute attribute)
        {
            var found = LiveActivities().OfType<FragmentActivity>().Reverse()
                .Select(activity => FindFragment(activity.SupportFragmentManager, viewModel))
                .Where(f => f.Fragment != null)
                .Append(FindStackedFragment(viewModel));
            foreach (var (fragment, manager) in found)
            {
                if (fragment == null)
                    continue;
                var tag = fragment.Tag;
                var onBackStack = Enumerable.Range(0, manager.BackStackEntryCount).Any(i => manager.GetBackStackEntryAt(i).Name == tag);
                FragmentTransaction transaction = null;
                if (onBackStack && tag != null)
                {
                    manager.PopBackStackImmediate(tag, FragmentManager.PopBackStackInclusive);
                }
                else
                {
                    transaction = manager.BeginTransaction();
                    transaction.Remove(fragment);
                    transaction.CommitAllowingStateLoss();
                }
                OnFragmentPopped(transaction, fragment, attribute);
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        protected virtual Task<bool> ShowActivity(Type viewType, MvxActivityPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var current = CurrentActivity;
            Context context = current ?? ApplicationContext;
            var intent = new Intent(context, viewType);
            // The presenter builds and starts the view model here, before the activity exists, and
            // passes it in-process through a static table keyed by an intent extra. MvvmCross
            // instead lets its request translator put a serialized request into the intent, so
            // that the started activity loads its own view model. It uses the child view model
            // cache only when a request already holds a view model instance.
            MvxAndroidViewModelRequests.Store(intent, GetViewModel(request));
            if (current == null)
                intent.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
            return Task.FromResult(true);
        }

        protected virtual Task<bool> ShowFragment(Type viewType, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var activity = CurrentActivity;
            var hostType = attribute.ActivityHostViewModelType;
            if (activity == null || (hostType != null && !IsHost(activity, hostType)))
            {
                lock (_pendingFragments)
                    _pendingFragments.Add((hostType, viewType, attribute, request));
                return hostType != null ? Show(new MvxViewModelRequest(hostType)) : Task.FromResult(true);
            }
            PerformShowFragment(activity, viewType, attribute, request);
            return Task.FromResult(true);
        }

        protected virtual Task<bool> ShowDialogFragment(Type viewType, MvxDialogFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var activity = CurrentActivity;
            if (activity == null)
                return Task.FromResult(false);
            var dialog = (DialogFragment)Activator.CreateInstance(viewType);
            if (dialog is IMvxFragmentView view)
                view.ViewModel = GetViewModel(request);
            dialog.Cancelable = attribute.Cancelable;
            dialog.Show(activity.SupportFragmentManager, attribute.Tag ?? request.ViewModelType?.FullName ?? viewType.FullName);
            return Task.FromResult(true);
        }

        private void PerformShowFragment(FragmentActivity activity, Type viewType, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var manager = activity.SupportFragmentManager;
            if (attribute.FragmentHostViewType != null)
            {
                var host = manager.Fragments.FirstOrDefault(f => attribute.FragmentHostViewType.IsInstanceOfType(f));
                if (host != null)
                    manager = host.ChildFragmentManager;
            }
            var tag = attribute.Tag ?? request.ViewModelType?.FullName ?? viewType.FullName;

            if (!string.IsNullOrEmpty(attribute.PopBackStackImmediateName))
                manager.PopBackStackImmediate(attribute.PopBackStackImmediateName, attribute.PopBackStackImmediateFlag == MvxPopBackStack.Inclusive ? FragmentManager.PopBackStackInclusive : 0);
            switch (attribute.PopBackStackType)
            {
                case MvxPopBackStack.To_Parent:
                    while (manager.BackStackEntryCount > 0 && manager.PopBackStackImmediate())
                    {
                    }
                    break;
            }

            var fragment = (Fragment)Activator.CreateInstance(viewType);
            if (fragment is IMvxFragmentView view)
            {
                view.ViewModel = GetViewModel(request);
                if (view.ViewModel != null)
                    _shownFragments.AddOrUpdate(view.ViewModel, new ShownFragment(fragment, manager));
            }

            var transaction = manager.BeginTransaction();
            OnFragmentChanging(transaction, fragment, attribute, request);
            if (attribute.EnterAnimation != int.MinValue || attribute.ExitAnimation != int.MinValue
                || attribute.PopEnterAnimation != int.MinValue || attribute.PopExitAnimation != int.MinValue)
            {
                transaction.SetCustomAnimations(OrZero(attribute.EnterAnimation), OrZero(attribute.ExitAnimation),
                    OrZero(attribute.PopEnterAnimation), OrZero(attribute.PopExitAnimation));
            }
            if (attribute.AddFragment)
                transaction.Add(attribute.FragmentContentId, fragment, tag);
            else
                transaction.Replace(attribute.FragmentContentId, fragment, tag);
            if (attribute.AddToBackStack)
                transaction.AddToBackStack(tag);
            transaction.CommitAllowingStateLoss();
            OnFragmentChanged(transaction, fragment, attribute, request);
        }

        private static int OrZero(int animation) => animation == int.MinValue ? 0 : animation;

        protected virtual void OnFragmentChanging(FragmentTransaction fragmentTransaction, Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
        }

        protected virtual void OnFragmentChanged(FragmentTransaction fragmentTransaction, Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
        }

        protected virtual void OnFragmentPopped(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute)
        {
        }

        /// <summary>The view model the request carries, else one built and started through the view model loader.</summary>
        protected virtual IMvxViewModel GetViewModel(MvxViewModelRequest request)
        {
            if (request is MvxViewModelInstanceRequest instance && instance.ViewModelInstance != null)
                return instance.ViewModelInstance;
            return Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
        }

        private static bool IsHost(Activity activity, Type hostViewModelType) =>
            activity is IMvxAndroidView view && view.ViewModel != null && hostViewModelType.IsInstanceOfType(view.ViewModel);

        private IEnumerable<Activity> LiveActivities()
        {
            if (Mvx.IoCProvider.TryResolve(out IMvxAndroidActivityLifetimeListener listener))
                return listener.Activities.Where(a => !a.IsDestroyed);
            var current = CurrentActivity;
            return current == null ? Enumerable.Empty<Activity>() : new Activity[] { current };
        }

        private static (Fragment Fragment, FragmentManager Manager) FindFragment(FragmentManager manager, IMvxViewModel viewModel)
        {
            foreach (var fragment in manager.Fragments.Reverse())
            {
                if (fragment is IMvxFragmentView view && ReferenceEquals(view.ViewModel, viewModel))
                    return (fragment, manager);
                if (fragment.IsAdded)
                {
                    var child = FindFragment(fragment.ChildFragmentManager, viewModel);
                    if (child.Fragment != null)
                        return child;
                }
            }
            return (null, null);
        }

        private void ListenToActivities()
        {
            if (_listening || !Mvx.IoCProvider.TryResolve(out IMvxAndroidActivityLifetimeListener listener))
                return;
            _listening = true;
            listener.ActivityCreated += (sender, e) => ShowPendingFragments(e.Activity);
        }

        /// <summary>Shows, in the activity just created, the fragments that were waiting for it as their host.</summary>
        private void ShowPendingFragments(Activity activity)
        {
            if (!(activity is AppCompatActivity host))
                return;
            List<(Type HostViewModelType, Type ViewType, MvxFragmentPresentationAttribute Attribute, MvxViewModelRequest Request)> ready;
            lock (_pendingFragments)
            {
                ready = _pendingFragments.Where(p => p.HostViewModelType == null || IsHost(host, p.HostViewModelType)).ToList();
                foreach (var pending in ready)
                    _pendingFragments.Remove(pending);
            }
            foreach (var pending in ready)
                PerformShowFragment(host, pending.ViewType, pending.Attribute, pending.Request);
        }

        /// <summary>The view type for a view model type (an exact match first, then a view of one of its base types).</summary>
        protected virtual Type GetViewType(Type viewModelType)
        {
            if (viewModelType == null)
                return null;
            _viewsByViewModel ??= BuildViewMap();
            for (var type = viewModelType; type != null && type != typeof(object); type = type.BaseType)
            {
                if (_viewsByViewModel.TryGetValue(type, out var viewType))
                    return viewType;
            }
            return null;
        }

        private Dictionary<Type, Type> BuildViewMap()
        {
            var map = new Dictionary<Type, Type>();
            var explicitly = new Dictionary<Type, Type>();
            foreach (var assembly in AndroidViewAssemblies.Distinct())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (type.IsAbstract || type.IsGenericTypeDefinition
                        || !(typeof(Activity).IsAssignableFrom(type) || typeof(Fragment).IsAssignableFrom(type)))
                        continue;
                    foreach (var attribute in type.GetCustomAttributes<MvxBasePresentationAttribute>(true))
                    {
                        if (attribute.ViewModelType != null && !explicitly.ContainsKey(attribute.ViewModelType))
                            explicitly[attribute.ViewModelType] = type;
                    }
                    var viewModelType = MvxViewModelTypeFinder.FindViewModelType(type);
                    if (viewModelType != null && !map.ContainsKey(viewModelType))
                        map[viewModelType] = type;
                }
            }
            foreach (var pair in explicitly)
                map[pair.Key] = pair.Value;
            return map;
        }

        private static bool IsDialogFragment(Type viewType) => typeof(DialogFragment).IsAssignableFrom(viewType);

        /// <summary>
        /// The view's presentation attribute for the view model (one naming it in ViewModelType
        /// first; among several, the one whose host is the current activity); without one, a dialog
        /// fragment, a fragment in the current activity or an activity by the view's type.
        /// </summary>
        protected virtual MvxBasePresentationAttribute GetPresentationAttribute(Type viewType, Type viewModelType)
        {
            var attributes = viewType.GetCustomAttributes<MvxBasePresentationAttribute>(true).ToList();
            var forViewModel = attributes.Where(a => a.ViewModelType == viewModelType).ToList();
            var candidates = forViewModel.Count > 0 ? forViewModel : attributes.Where(a => a.ViewModelType == null).ToList();
            var current = CurrentActivity;
            var chosen = candidates.OfType<MvxFragmentPresentationAttribute>()
                             .FirstOrDefault(a => a.ActivityHostViewModelType != null && current != null && IsHost(current, a.ActivityHostViewModelType))
                         ?? candidates.FirstOrDefault();
            if (chosen == null)
            {
                if (IsDialogFragment(viewType))
                    chosen = new MvxDialogFragmentPresentationAttribute();
                else if (typeof(Fragment).IsAssignableFrom(viewType))
                    chosen = new MvxFragmentPresentationAttribute();
                else
                    chosen = new MvxActivityPresentationAttribute();
            }
            if (chosen is MvxFragmentPresentationAttribute && IsDialogFragment(viewType) && !(chosen is MvxDialogFragmentPresentationAttribute))
                chosen = new MvxDialogFragmentPresentationAttribute(tag: ((MvxFragmentPresentationAttribute)chosen).Tag);
            chosen.ViewType = viewType;
            chosen.ViewModelType ??= viewModelType;
            return chosen;
        }
    }
}
