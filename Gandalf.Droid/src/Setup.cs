/*
 * Configures the MvvmCross Android startup: dependency registrations, custom bindings, view
 * presentation, logging and diagnostics. MvvmCross calls these overrides in its own order.
 * InitializePrimary puts platform services into the shared Singleton store as lazy factories.
 * CreateApp adds the Bluetooth and app-state factories and the container registrations, then
 * builds the App. InitializeLastChance wires crash reporting, tracking and geofencing once the
 * container is filled. The binding builder receives this class's Fill methods, so the target
 * bindings and binding names registered here are available in layouts.
 */
using System;
using System.IO;

using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Runtime;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Plugin;
using MvvmCross.Plugin.Visibility.Platforms.Android;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using CyveZo.App.Diagnostics.Firebase.Crashes;
using CyveZo.App.Diagnostics.Firebase.Tracking;
using Gandalf.Droid.Areas.Personal.Learning;
using Gandalf.Droid.Cross;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Platform;
using Gandalf.Droid.Platform.Cloud;
using Gandalf.Managers.LoggingManager;
using MvvmCross.Plugin.Messenger;
using Serilog.Extensions.Logging;
using CyveZo.App.Analytics;
using Serilog;
using Serilog.Debugging;
using Serilog.Events;
using Gandalf.Extensions;
using Gandalf.Managers;
using Gandalf.Managers.AIAssistantManager;
using CyveZo.App.Analytics.Firebase.Droid.Tracking;
using CyveZo.App.Analytics.Firebase.Droid.Crashes;
using CyveZo.App.CrashReporter;
using MvvmCross.Platforms.Android.Views;
using Plugin.Geofence;
using Gandalf.Helpers;
using Gandalf.Droid.Extensions;
using Gandalf.Services.Tracking;
using CyveZo.App.Model;
using CyveZo.App.Model.Droid;
using CyveZo.App.Model.Droid.Managers;
using CyveZo.App.Model.MobileDevice;
using CyveZo.App.Tracking;
using CyveZo.App.Model.Managers;
using Microsoft.Extensions.Logging;
using MvvmCross.Plugin.Color.Platforms.Android;
using CyveZo.App.Model.Droid.PairingProvider;
using Cyvezo.App.SimpleTracker;
using CyveZo.App.BLE;
using CyveZo.App.Tracing;
using CyveZo.App.Common.ErrorHandling;

namespace Gandalf.Droid
{
    public partial class Setup : MvxAndroidSetup
    {
        /// <summary>
        /// The locale manager and the pairing provider are registered lazily, so they are
        /// constructed on their first resolve rather than during setup.
        /// </summary>
        protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider)
        {
            // The Android managers are handed to the app's singletons before App.Initialize moves
            // them into the container.
            CyveZo.App.Common.Singleton.Set<IBLEManager>(new CyveZo.App.BLE.Droid.BLEDroidManagerFactory(ApplicationContext));
            CyveZo.App.Common.Singleton.Set<IAppStateManager>(new AppStateManagerFactory());
            iocProvider.LazyConstructAndRegisterSingleton<IDeviceLocaleManager, CyveZo.App.Model.Droid.Managers.DeviceLocaleManager.DeviceLocaleManager>();
            iocProvider.LazyConstructAndRegisterSingleton<CyveZo.App.Model.PairingProvider.IPairingProvider, DroidPairingProvider>();
            RegisterPlatformServices(iocProvider);

            return new App(H.Mobile.Platform.IsRunningOnDevice, runningOnDroid: true);
        }

        /// <summary>
        /// Each factory links a binding name used in layouts to a target binding class for views of
        /// the given type. The base call comes first, so the built-in MvvmCross targets remain
        /// available alongside these. Names keyed on View apply to any view. Names keyed on
        /// ImageView, TextView, CardView, ProgressBar or VideoViewTexture only match those view
        /// types.
        /// </summary>
        protected override void FillTargetFactories(
            IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);

            // custom target bindings
            registry.RegisterFactory(
                   new MvxCustomBindingFactory<ImageView>(
                       "Tint", (imageView) =>
                           new ImageTintBinding(imageView)));  

            registry.RegisterFactory(
                   new MvxCustomBindingFactory<View>(
                       "DrawableTint", (view) =>
                           new DrawableTintBinding(view)));

            registry.RegisterFactory(
                   new MvxCustomBindingFactory<ImageView>(
                       "ImageSrc", (imageView) =>
                           new ImageSrcBinding(imageView)));

            registry.RegisterFactory(
                   new MvxCustomBindingFactory<ImageView>(
                       "ImageBlurredSrc", (imageView) =>
                           new BlurredImageSrcBinding(imageView)));

            registry.RegisterFactory(
                   new MvxCustomBindingFactory<View>(
                       "GNVisible", (view) =>
                           new GNVisibleTargetBinding(view)));

            registry.RegisterFactory(
                   new MvxCustomBindingFactory<VideoViewTexture>(
                       "VideoViewTextureSrc", (view) =>
                           new VideoViewTextureSrcBinding(view)));

            registry.RegisterCustomBindingFactory<AndroidX.CardView.Widget.CardView>("CardBackgroundColor",
                                           (view) => new CardBackGroundColorBinding(view));

            registry.RegisterCustomBindingFactory<TextView>("FontStyle",
                                          (view) => new FontStyleBinding(view));

            registry.RegisterCustomBindingFactory<View>("TestIdentifier",
                                          (view) => new UITestIDBinding(view));

            registry.RegisterCustomBindingFactory<ProgressBar>("ProgressBarIndeterminateTint",
                                          (view) => new ProgressBarIndeterminateTintBinding(view));

            registry.RegisterFactory(
                   new MvxCustomBindingFactory<View>(
                       "Query", (view) =>
                           new MvxAppCompatSearchViewQueryTextTargetBinding(view)));
        }

        protected override void FillBindingNames(IMvxBindingNameRegistry registry)
        {
            base.FillBindingNames(registry);

            // Makes DataContext the default binding name for any binding context owner, so a
            // binding on such a view that names no target property binds its data context.
            registry.AddOrOverwrite(
                    typeof(IMvxBindingContextOwner),
                    "DataContext");
        }

        /// <summary>
        /// Two DroidPresenter instances are built over the same view assemblies. The first is
        /// registered as IMvxAndroidViewPresenter and returned to MvvmCross. The second is
        /// registered under the obsolete IGNPresenter interface. CreateViewDispatcher calls this
        /// method as well, and its dispatcher wraps the presenter returned by that call.
        /// </summary>
        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var androidViewPresenter = new DroidPresenter(AndroidViewAssemblies);
            Mvx.IoCProvider.RegisterSingleton(typeof(IMvxAndroidViewPresenter), androidViewPresenter);
#pragma warning disable CS0612 // Type or member is obsolete
            Mvx.IoCProvider.RegisterSingleton(typeof(IGNPresenter), new DroidPresenter(AndroidViewAssemblies));
#pragma warning restore CS0612 // Type or member is obsolete

            return androidViewPresenter;
        }

        protected override IMvxViewDispatcher CreateViewDispatcher() => new DroidViewDispatcher(CreateViewPresenter());

        protected override ILoggerProvider CreateLogProvider()
        {
            return new SerilogLoggerProvider();
        }

        protected override ILoggerFactory CreateLogFactory()
        {
            // The global Serilog logger has to be assigned before the factory is returned, because
            // SerilogLoggerFactory built without a logger writes through Log.Logger. Every level
            // from Verbose up goes to the Android log with the level, the message, a newline and
            // any exception. The :l format prints strings without quotes.
            Serilog.Log.Logger = new LoggerConfiguration()
                    .MinimumLevel.Verbose()
                    .WriteTo.AndroidLog(LogEventLevel.Verbose, "[{Level}] {Message:l}{NewLine:l}{Exception:l}")
                    .CreateLogger();

            return new SerilogLoggerFactory();
        }

        public override void LoadPlugins(IMvxPluginManager pluginManager)
        {
            base.LoadPlugins(pluginManager);

            // The Color plugin is loaded after the default plugins. Passing false means it is not
            // forced to load again if it is already loaded.
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.Color.Platforms.Android.Plugin>(false);
        }

        protected override MvxBindingBuilder CreateBindingBuilder()
        {
            // The Fill methods are handed over as callbacks, so the converters, target factories
            // and binding names declared in this class are applied when the binding system is
            // built.
            return new GandalfBindingBuilder(
                                       FillValueConverters,
                                       FillValueCombiners,
                                       FillTargetFactories,
                                       FillBindingNames,
                                       FillViewTypes,
                                       FillAxmlViewTypeResolver,
                                       FillNamespaceListViewTypeResolver);
        }

        public override void InitializePrimary()
        {
            base.InitializePrimary();
            // The application context is registered as a factory that returns it, so services
            // resolved later can take a Context.
            Mvx.IoCProvider.RegisterType(() => ApplicationContext);

            // The platform's services, set before the app moves the singletons into the container.
            CyveZo.App.Common.Singleton.Set<ITracer>(new CyveZo.App.Common.LazySingletonFactory(() => new Tracer(GetTracingLogPath())));
            // These lambdas defer construction until the factory invokes them. The tracer's path
            // is only computed, and its folder only created and pruned, at that moment. The file
            // system adapter is rooted at the app's files directory.
            CyveZo.App.Common.Singleton.Set<LogManager>(new CyveZo.App.Common.LazySingletonFactory(() => new LogManager()));
            CyveZo.App.Common.Singleton.Set<CyveZo.App.Common.INetworkMonitor>(new CyveZo.App.Common.LazySingletonFactory(() => new DroidNetworkMonitor(ApplicationContext)));
            CyveZo.App.Common.Singleton.Set<global::Persistence.IFileSystemAdapter>(new CyveZo.App.Common.LazySingletonFactory(() => new global::Persistence.FileSystemAdapter(ApplicationContext.FilesDir.AbsolutePath)));
            CyveZo.App.Common.Singleton.Set<H.Interfaces.IMobilePlatformHelper>(new CyveZo.App.Common.LazySingletonFactory(() => new Gandalf.Droid.Helpers.Mobile.DroidMobilePlatformHelper()));
        }

        /// <summary>
        /// Creates the folder if it is missing, then deletes each file whose creation time is more
        /// than seven days before the local time now. A file created eight days ago is removed, and
        /// one created six days ago is kept.
        /// </summary>
        protected void PrepareLogPathDirectory(string path)
        {
            Directory.CreateDirectory(path);
            foreach (var file in Directory.GetFiles(path))
            {
                if (DateTime.Now.Subtract(File.GetCreationTime(file)) > TimeSpan.FromDays(7.0))
                {
                    File.Delete(file);
                }
            }
        }

        private string GetTracingLogPath()
        {
            // If the files directory is unavailable, no folder is prepared and the tracer receives
            // an empty string as its path.
            string text = base.ApplicationContext.FilesDir?.AbsolutePath;
            if (text == null)
            {
                return string.Empty;
            }

            // Trace files go to a tracing subfolder, which is created and cleared of week-old
            // files before the path is returned.
            text += "/tracing";
            PrepareLogPathDirectory(text);
            return text;
        }

        /// <summary>
        /// Runs after the container is filled. The crash reporter and the trackers are registered
        /// and initialized first, then the two tracking services are constructed, and geofencing is
        /// set up last.
        /// </summary>
        protected override void InitializeLastChance(IMvxIoCProvider ioCProvider)
        {
            base.InitializeLastChance(ioCProvider);

            var firebaseCrashes = new DroidFirebaseCrashReporter(ApplicationContext);
            ioCProvider.RegisterSingleton<ICrashReporter>(firebaseCrashes);

            var firebaseTracking = new DroidFirebaseTracker(ApplicationContext);
            // The multi-tracker combines a console tracker writing through TrackerToLog with the
            // Firebase tracker. The same instance is registered as both IMultiTracker and
            // INativeTracker.
            var tracking = new MultiTracker(
                isTest: false,
                new ConsoleTracker(new TrackerToLog()),
                firebaseTracking);

            // The Firebase tracker joins the simple tracker provider only if tracking is enabled
            // at this point in startup. The multi-tracker holds it either way.
            if (TrackingSupportExtensions.IsTrackingEnabled())
            {
                SimpleTrackerProvider.AddTracker(firebaseTracking);
            }

            ioCProvider.RegisterSingleton<IMultiTracker>(tracking);
            ioCProvider.RegisterSingleton<INativeTracker>(tracking);

            // The assistant manager is named by its full type name as a string.
            AIAssistantFactory.Create(false).RegisterIAIAssistantManager("Gandalf.Managers.AIAssistantManager.AIAssistantManager");

            ioCProvider.RegisterSingleton<IMvxMultipleViewModelCache>(new GNTmpCache());

            // Both reporters are initialized only after all the registrations above.
            firebaseCrashes.Initialize();
            firebaseTracking.Initialize();

            // These two services are constructed right away rather than lazily, after the trackers
            // and the crash reporter are registered and initialized.
            ioCProvider.ConstructAndRegisterSingleton<ITrackingEnabledService, TrackingEnabledService>();
            ioCProvider.ConstructAndRegisterSingleton<IHearingInstrumentTrackingService, HearingInstrumentTrackingService>();

            // Region and location callbacks go to the app's listener from here on.
            CrossGeofence.Initialize<Gandalf.Location.CrossGeofenceListener>();
        }
    }
}
