// Stand-in for MvvmCross: Android views (activities) that own a view model and a binding context and run its lifecycle.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Views
{
    public interface IMvxAndroidView : IMvxView, IMvxBindingContextOwner
    {
    }

    public interface IMvxAndroidView<TViewModel> : IMvxAndroidView, IMvxView<TViewModel> where TViewModel : IMvxViewModel
    {
    }

    public interface IMvxFragmentView : IMvxBindingContextOwner, IMvxView
    {
        string UniqueImmutableCacheTag { get; }
    }

    public interface IMvxFragmentView<TViewModel> : IMvxFragmentView, IMvxView<TViewModel> where TViewModel : IMvxViewModel
    {
    }

    /// <summary>Hands out an MvxLayoutInflater for the context a view has at the time of inflation.</summary>
    public class MvxContextLayoutInflaterHolder : IMvxLayoutInflaterHolder
    {
        private readonly Func<Context> _context;

        public MvxContextLayoutInflaterHolder(Func<Context> context)
        {
            _context = context;
        }

        public LayoutInflater LayoutInflater => new MvxLayoutInflater(_context());
    }

    public static class MvxViewModelTypeFinder
    {
        /// <summary>
        /// The TViewModel of the IMvxView&lt;TViewModel&gt; a view implements, else the type of the
        /// ViewModel property its nearest class declares with a concrete view model type
        /// (`new TViewModel ViewModel` in a generic base), else the view model its name names, or null.
        /// </summary>
        public static Type FindViewModelType(Type viewType)
        {
            var declared = viewType.GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxView<>))
                .Select(i => i.GetGenericArguments()[0])
                .Where(IsConcreteViewModel)
                .OrderByDescending(t => t.BaseType == null ? 0 : Depth(t))
                .FirstOrDefault();
            for (var type = viewType; declared == null && type != null; type = type.BaseType)
            {
                var property = type.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && IsConcreteViewModel(property.PropertyType))
                    declared = property.PropertyType;
            }
            return declared ?? FindViewModelTypeByName(viewType);
        }

        private static readonly string[] ViewPostfixes = { "View", "ViewController", "Activity", "Fragment", "Page" };
        private static ILookup<string, Type> _viewModelsByName;

        /// <summary>
        /// MvvmCross's naming convention, for a view that names no concrete view model: FooView,
        /// FooActivity or FooFragment shows the app's FooViewModel.
        /// </summary>
        private static Type FindViewModelTypeByName(Type viewType)
        {
            var postfix = ViewPostfixes.FirstOrDefault(p => viewType.Name.EndsWith(p, StringComparison.Ordinal));
            if (postfix == null)
                return null;
            if (_viewModelsByName == null)
            {
                if (!Mvx.IoCProvider.TryResolve(out IMvxApplication app))
                    return null;
                _viewModelsByName = app.GetType().Assembly.GetTypes().Where(IsConcreteViewModel).ToLookup(t => t.Name);
            }
            return _viewModelsByName[viewType.Name.Substring(0, viewType.Name.Length - postfix.Length) + "ViewModel"].FirstOrDefault();
        }

        private static bool IsConcreteViewModel(Type type) =>
            !type.IsGenericParameter && !type.IsAbstract && !type.IsInterface && typeof(IMvxViewModel).IsAssignableFrom(type);

        private static int Depth(Type type)
        {
            var depth = 0;
            for (var current = type; current != null; current = current.BaseType)
                depth++;
            return depth;
        }

        /// <summary>Builds the view model a view asks for through IoC and runs its lifecycle; MvxNullViewModel when it asks for none.</summary>
        internal static IMvxViewModel LoadFor(Type viewType)
        {
            var viewModelType = FindViewModelType(viewType);
            if (viewModelType == null || !Mvx.IoCProvider.TryResolve(out IMvxViewModelLoader loader))
                return new MvxNullViewModel();
            return loader.LoadViewModel(new MvxViewModelRequest(viewModelType), null);
        }
    }

    /// <summary>
    /// OnCreate ensures the app's setup has run, then takes the view model the presenter stored
    /// for this activity's intent (or builds the one its type names) and calls ViewCreated.
    /// OnStart, OnResume, OnPause, OnStop and OnDestroy call ViewAppearing, ViewAppeared,
    /// ViewDisappearing, ViewDisappeared and ViewDestroy(IsFinishing).
    /// </summary>
    public class MvxActivity : AppCompatActivity, IMvxAndroidView, IMvxLayoutInflaterHolder
    {
        protected MvxActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, new MvxContextLayoutInflaterHolder(() => this));
        }

        protected MvxActivity(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            BindingContext = new MvxAndroidBindingContext(this, new MvxContextLayoutInflaterHolder(() => this));
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext?.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            base.OnCreate(bundle);
            if (ViewModel == null)
                ViewModel = MvxAndroidViewModelRequests.TakeFor(Intent) ?? MvxViewModelTypeFinder.LoadFor(GetType());
            ViewModel?.ViewCreated();
        }

        /// <summary>Inflates the layout with this activity's binding context, so its MvxBind attributes are bound.</summary>
        public override void SetContentView(int layoutResId)
        {
            var view = this.BindingInflate(layoutResId, null);
            SetContentView(view);
        }

        protected override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        protected override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        protected override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            ViewModel?.ViewDestroy(IsFinishing);
            base.OnDestroy();
            BindingContext?.ClearAllBindings();
        }
    }

    public class MvxActivity<TViewModel> : MvxActivity, IMvxAndroidView<TViewModel> where TViewModel : IMvxViewModel
    {
        protected MvxActivity()
        {
        }

        protected MvxActivity(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    /// <summary>The launcher activity: when it first resumes it starts the app through the registered IMvxAppStart.</summary>
    public abstract class MvxStartActivity : MvxActivity
    {
        private readonly int _resourceId;
        private Bundle _bundle;
        private bool _appStartRequested;

        protected MvxStartActivity()
        {
        }

        /// <summary>The layout shown while the app starts; 0 when the activity sets its own content.</summary>
        protected MvxStartActivity(int resourceId)
        {
            _resourceId = resourceId;
        }

        protected MvxStartActivity(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            _bundle = bundle;
            base.OnCreate(bundle);
            if (_resourceId != 0)
                SetContentView(_resourceId);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_appStartRequested)
                return;
            _appStartRequested = true;
            StartApp();
        }

        private async void StartApp() => await RunAppStartAsync(_bundle);

        protected virtual async Task RunAppStartAsync(Bundle bundle)
        {
            if (Mvx.IoCProvider.TryResolve(out IMvxAppStart startup) && !startup.IsStarted)
                await startup.StartAsync(GetAppStartHint(bundle));
        }

        protected virtual object GetAppStartHint(object hint = null) => hint;
    }
}
