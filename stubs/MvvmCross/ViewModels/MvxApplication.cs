// Stand-in for MvvmCross: the application object, its app start registration and the default app start.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxApplication
    {
        void LoadPlugins(Plugin.IMvxPluginManager pluginManager);
        void Initialize();
        Task Startup();
        void Reset();
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
        Task StartAsync(object hint = null);
        bool IsStarted { get; }
        void ResetStart();
    }

    public class MvxApplication : IMvxApplication
    {
        /// <summary>Loads the [MvxPlugin] classes the application's own assembly holds.</summary>
        public virtual void LoadPlugins(Plugin.IMvxPluginManager pluginManager)
        {
            pluginManager.LoadPlugins(new[] { GetType().Assembly });
        }

        public virtual void Initialize()
        {
        }

        public virtual Task Startup() => Task.CompletedTask;

        public virtual void Reset()
        {
        }

        /// <summary>Registers TMvxAppStart (built through IoC on first use) as the app start.</summary>
        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TMvxAppStart>();
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart>(() =>
                new MvxAppStart<TViewModel>(this, Mvx.IoCProvider.Resolve<IMvxNavigationService>()));
        }
    }

    /// <summary>Start runs ApplicationStartup, then NavigateToFirstViewModel; it starts once until ResetStart.</summary>
    public abstract class MvxAppStart : IMvxAppStart
    {
        private int _isStarted;

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        protected IMvxApplication Application { get; }

        protected IMvxNavigationService NavigationService { get; }

        public bool IsStarted => _isStarted != 0;

        public void Start(object hint = null)
        {
            StartAsync(hint).GetAwaiter().GetResult();
        }

        public async Task StartAsync(object hint = null)
        {
            if (Interlocked.CompareExchange(ref _isStarted, 1, 0) != 0)
                return;
            var applicationHint = await ApplicationStartup(hint).ConfigureAwait(false);
            await NavigateToFirstViewModel(applicationHint).ConfigureAwait(false);
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);

        protected virtual async Task<object> ApplicationStartup(object hint = null)
        {
            if (Application != null)
                await Application.Startup().ConfigureAwait(false);
            return hint;
        }

        public virtual void ResetStart()
        {
            Application?.Reset();
            Interlocked.Exchange(ref _isStarted, 0);
        }
    }

    public class MvxAppStart<TViewModel> : MvxAppStart where TViewModel : IMvxViewModel
    {
        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
            : base(application, navigationService)
        {
        }

        /// <summary>
        /// Navigation failures pass through unchanged here. MvvmCross wraps them in an exception
        /// that names the view model type.
        /// </summary>
        protected override Task NavigateToFirstViewModel(object hint = null) =>
            NavigationService.Navigate<TViewModel>();
    }
}
