// Stand-in for MvvmCross: the Android setup (application context, view assemblies, presenter and dispatcher, Android binding builder).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Binders.ViewTypeResolvers;
using MvvmCross.Platforms.Android.LifeCycle;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Core
{
    public interface IMvxAndroidGlobals
    {
        Context ApplicationContext { get; }
        string ExecutableNamespace { get; }
        Assembly ExecutableAssembly { get; }
    }

    /// <summary>
    /// Adds to the setup sequence of MvxSetup: PlatformInitialize (the application context, before
    /// InitializePrimary); platform services (IMvxAndroidGlobals, the activity monitor that is
    /// IMvxAndroidCurrentTopActivity); the view dispatcher from CreateViewDispatcher, by default
    /// an MvxAndroidViewDispatcher over CreateViewPresenter; the MvxAndroidBindingBuilder, handed
    /// FillValueConverters, FillValueCombiners, FillTargetFactories, FillBindingNames,
    /// FillViewTypes, FillAxmlViewTypeResolver and FillNamespaceListViewTypeResolver.
    /// </summary>
    public abstract class MvxAndroidSetup : MvxSetup, IMvxAndroidGlobals
    {
        public Context ApplicationContext { get; private set; }

        public virtual string ExecutableNamespace => ExecutableAssembly.GetName().Name;

        public virtual Assembly ExecutableAssembly => GetType().Assembly;

        public virtual void PlatformInitialize(Context applicationContext)
        {
            ApplicationContext = applicationContext ?? throw new ArgumentNullException(nameof(applicationContext));
        }

        /// <summary>The app's assembly (where Setup is) and the application's, searched for activities and fragments.</summary>
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies =>
            new[] { GetType().Assembly, ApplicationContext?.GetType().Assembly }.Where(a => a != null).Distinct().ToList();

        /// <summary>The assemblies whose value converters are offered by name.</summary>
        protected virtual IEnumerable<Assembly> ValueConverterAssemblies
        {
            get
            {
                var assemblies = new List<Assembly>(AndroidViewAssemblies);
                if (IocProvider?.TryResolve(out ViewModels.IMvxApplication app) == true)
                    assemblies.Add(app.GetType().Assembly);
                assemblies.Add(typeof(MvvmCross.Plugin.Visibility.MvxVisibilityValueConverter).Assembly);
                return assemblies.Distinct();
            }
        }

        protected override void InitializePlatformServices()
        {
            base.InitializePlatformServices();
            IocProvider.RegisterSingleton<IMvxAndroidGlobals>(this);
            var monitor = new MvxAndroidLifetimeMonitor();
            IocProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(monitor);
            IocProvider.RegisterSingleton<IMvxAndroidActivityLifetimeListener>(monitor);
            (ApplicationContext?.ApplicationContext as global::Android.App.Application)?.RegisterActivityLifecycleCallbacks(monitor);
        }

        /// <summary>Creates the presenter and registers it as IMvxAndroidViewPresenter and IMvxViewPresenter.</summary>
        protected virtual IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new MvxAndroidViewPresenter(AndroidViewAssemblies);
            IocProvider.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            return presenter;
        }

        protected override IMvxViewDispatcher CreateViewDispatcher() => new MvxAndroidViewDispatcher(CreateViewPresenter());

        protected override void InitializeViewDispatcher()
        {
            base.InitializeViewDispatcher();
            if (IocProvider.TryResolve(out IMvxAndroidViewPresenter presenter))
                IocProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
        }

        protected override MvxBindingBuilder CreateBindingBuilder() =>
            new MvxAndroidBindingBuilder(FillValueConverters, FillValueCombiners, FillTargetFactories, FillBindingNames,
                FillViewTypes, FillAxmlViewTypeResolver, FillNamespaceListViewTypeResolver);

        /// <summary>
        /// This stub fills the registry only when it is the concrete MvxValueConverterRegistry, and
        /// only from ValueConverterAssemblies. MvvmCross's setup fills whatever registry it is
        /// given, from its value converter assemblies and also from its value converter holders.
        /// </summary>
        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            if (registry is MvxValueConverterRegistry filler)
            {
                foreach (var assembly in ValueConverterAssemblies)
                    filler.Fill(assembly);
            }
        }

        protected virtual void FillValueCombiners(IMvxValueCombinerRegistry registry)
        {
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }

        protected virtual void FillBindingNames(IMvxBindingNameRegistry registry)
        {
        }

        protected virtual void FillViewTypes(IMvxTypeCache<View> cache)
        {
            foreach (var assembly in AndroidViewAssemblies)
                cache.AddAssembly(assembly);
        }

        /// <summary>
        /// The body is empty in this stub, so no namespace abbreviations are added. MvvmCross's
        /// Android setup copies its ViewNamespaceAbbreviations into the resolver here.
        /// </summary>
        protected virtual void FillAxmlViewTypeResolver(IMvxAxmlNameViewTypeResolver viewTypeResolver)
        {
        }

        /// <summary>
        /// The body is empty in this stub, so no namespaces are added. MvvmCross's Android setup
        /// adds each namespace in its ViewNamespaces list to the resolver here.
        /// </summary>
        protected virtual void FillNamespaceListViewTypeResolver(IMvxNamespaceListViewTypeResolver viewTypeResolver)
        {
        }
    }

    /// <summary>
    /// Finds the app's setup (the class deriving from MvxAndroidSetup, preferring one named
    /// "Setup"), hands it the application context and runs its whole sequence, once.
    /// </summary>
    public class MvxAndroidSetupSingleton
    {
        private static readonly object Lock = new object();
        private static MvxAndroidSetupSingleton _instance;
        private MvxAndroidSetup _setup;
        private bool _initialized;

        protected MvxAndroidSetupSingleton()
        {
        }

        public MvxAndroidSetup Setup => _setup;

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (Lock)
            {
                if (_instance == null)
                {
                    var instance = new MvxAndroidSetupSingleton();
                    instance._setup = CreateSetup(applicationContext.ApplicationContext ?? applicationContext);
                    _instance = instance;
                }
                return _instance;
            }
        }

        private static MvxAndroidSetup CreateSetup(Context applicationContext)
        {
            var setupType = FindSetupType(applicationContext);
            if (setupType == null)
                throw new InvalidOperationException("No class deriving from MvxAndroidSetup was found");
            var setup = (MvxAndroidSetup)Activator.CreateInstance(setupType);
            setup.PlatformInitialize(applicationContext);
            return setup;
        }

        private static Type FindSetupType(Context applicationContext)
        {
            var assemblies = new List<Assembly>();
            if (applicationContext != null)
                assemblies.Add(applicationContext.GetType().Assembly);
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            foreach (var assembly in assemblies.Distinct())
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
                var candidates = types.Where(t => !t.IsAbstract && typeof(MvxAndroidSetup).IsAssignableFrom(t)).ToList();
                var found = candidates.FirstOrDefault(t => t.Name == "Setup") ?? candidates.FirstOrDefault();
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Runs InitializePrimary then InitializeSecondary of the setup, the first time only.</summary>
        public virtual void EnsureInitialized()
        {
            lock (Lock)
            {
                if (_initialized)
                    return;
                _initialized = true;
                _setup.InitializePrimary();
                _setup.InitializeSecondary();
            }
        }
    }
}
