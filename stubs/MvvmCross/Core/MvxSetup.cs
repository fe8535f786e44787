// Stand-in for MvvmCross: the setup sequence that builds the container, services, app and binding engine in a fixed order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Core
{
    public interface IMvxSetup
    {
        void InitializePrimary();
        void InitializeSecondary();
        MvxSetupState State { get; }
    }

    public enum MvxSetupState
    {
        Uninitialized,
        InitializingPrimary,
        InitializedPrimary,
        InitializingSecondary,
        Initialized
    }

    /// <summary>
    /// The order of setup:
    /// InitializePrimary: 1. the IoC container (IMvxIoCProvider, IMvxSetup);
    /// 2. logging (CreateLogProvider, CreateLogFactory; MvxLogHost uses the factory);
    /// 3. InitializePlatformServices; 4. the view model loader and navigation service.
    /// InitializeSecondary: 5. CreateViewDispatcher (by default inline, to the registered IMvxViewPresenter; registered as IMvxViewDispatcher,
    /// IMvxMainThreadDispatcher and IMvxMainThreadAsyncDispatcher);
    /// 6. CreateBindingBuilder().DoRegistration (target factories, converters, binding names);
    /// 7. CreatePluginManager and LoadPlugins; 8. CreateApp (registered as IMvxApplication) and
    /// the app's LoadPlugins; 9. InitializeViewLookup; 10. the app's Initialize();
    /// 11. InitializeLastChance.
    /// </summary>
    public abstract class MvxSetup : IMvxSetup
    {
        protected IMvxIoCProvider IocProvider { get; private set; }

        public MvxSetupState State { get; private set; }

        public virtual void InitializePrimary()
        {
            if (State != MvxSetupState.Uninitialized)
                return;
            State = MvxSetupState.InitializingPrimary;
            IocProvider = InitializeIoC();
            InitializeLoggingServices();
            InitializePlatformServices();
            InitializeNavigationService(IocProvider);
            State = MvxSetupState.InitializedPrimary;
        }

        public virtual void InitializeSecondary()
        {
            if (State != MvxSetupState.InitializedPrimary)
                return;
            State = MvxSetupState.InitializingSecondary;
            InitializeViewDispatcher();
            InitializeBindingBuilder();
            var pluginManager = InitializePluginFramework();
            var app = InitializeMvxApplication(pluginManager);
            InitializeViewLookup();
            app.Initialize();
            InitializeLastChance(IocProvider);
            State = MvxSetupState.Initialized;
        }

        protected virtual IMvxIoCProvider InitializeIoC()
        {
            var provider = CreateIocProvider();
            provider.RegisterSingleton<IMvxIoCProvider>(provider);
            provider.RegisterSingleton<IMvxSetup>(this);
            return provider;
        }

        protected virtual IMvxIoCProvider CreateIocProvider() => MvxIoCProvider.Initialize();

        /// <summary>
        /// This returns null here, and CreateLogFactory below does too, so a setup that overrides
        /// neither registers no logger factory or provider. In MvvmCross 8 both methods are
        /// abstract, and every setup class has to supply them.
        /// </summary>
        protected virtual ILoggerProvider CreateLogProvider() => null;

        protected virtual ILoggerFactory CreateLogFactory() => null;

        protected virtual void InitializeLoggingServices()
        {
            var provider = CreateLogProvider();
            var factory = CreateLogFactory();
            if (factory != null && provider != null)
                factory.AddProvider(provider);
            if (factory != null)
            {
                MvxLogHost.LoggerFactory = factory;
                MvxLogHost.Reset();
                IocProvider.RegisterSingleton<ILoggerFactory>(factory);
            }
            if (provider != null)
                IocProvider.RegisterSingleton<ILoggerProvider>(provider);
        }

        protected virtual void InitializePlatformServices()
        {
        }

        protected virtual void InitializeNavigationService(IMvxIoCProvider iocProvider)
        {
            iocProvider.LazyConstructAndRegisterSingleton<IMvxViewModelLoader>(() => new MvxViewModelLoader(iocProvider));
            iocProvider.LazyConstructAndRegisterSingleton<IMvxNavigationService>(() =>
                new MvxNavigationService(iocProvider.Resolve<IMvxViewModelLoader>(),
                    iocProvider.TryResolve(out IMvxViewDispatcher dispatcher) ? dispatcher : null, iocProvider));
        }

        /// <summary>By default the core dispatcher: inline work, requests to the registered IMvxViewPresenter.</summary>
        protected virtual IMvxViewDispatcher CreateViewDispatcher() => new MvxViewDispatcher();

        protected virtual void InitializeViewDispatcher()
        {
            var dispatcher = CreateViewDispatcher();
            IocProvider.RegisterSingleton<IMvxViewDispatcher>(dispatcher);
            IocProvider.RegisterSingleton<IMvxMainThreadDispatcher>(dispatcher);
            IocProvider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(dispatcher);
        }

        protected virtual MvxBindingBuilder CreateBindingBuilder() => new MvxBindingBuilder();

        protected virtual void InitializeBindingBuilder()
        {
            CreateBindingBuilder()?.DoRegistration(IocProvider);
        }

        protected virtual IMvxPluginManager CreatePluginManager() => new MvxPluginManager(IocProvider);

        protected virtual IMvxPluginManager InitializePluginFramework()
        {
            var pluginManager = CreatePluginManager();
            IocProvider.RegisterSingleton(pluginManager);
            LoadPlugins(pluginManager);
            return pluginManager;
        }

        /// <summary>The assemblies searched for [MvxPlugin] classes: the MvvmCross assemblies loaded in the process.</summary>
        protected virtual IEnumerable<Assembly> GetPluginAssemblies() =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name?.StartsWith("MvvmCross", StringComparison.Ordinal) == true);

        public virtual void LoadPlugins(IMvxPluginManager pluginManager)
        {
            pluginManager.LoadPlugins(GetPluginAssemblies());
        }

        protected abstract IMvxApplication CreateApp(IMvxIoCProvider iocProvider);

        protected virtual IMvxApplication InitializeMvxApplication(IMvxPluginManager pluginManager)
        {
            var app = CreateApp(IocProvider);
            IocProvider.RegisterSingleton(app);
            app.LoadPlugins(pluginManager);
            return app;
        }

        protected virtual void InitializeViewLookup()
        {
        }

        protected virtual void InitializeLastChance(IMvxIoCProvider iocProvider)
        {
        }

        /// <summary>The assemblies holding the app's view models: the app's assembly and those it references by name.</summary>
        protected virtual IEnumerable<Assembly> GetViewModelAssemblies()
        {
            var app = IocProvider?.TryResolve(out IMvxApplication application) == true ? application : null;
            return app == null ? Enumerable.Empty<Assembly>() : new[] { app.GetType().Assembly };
        }
    }
}
