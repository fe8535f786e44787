/*
 * Bootstraps the app for MvvmCross. Initialize registers the custom AppStart and a logger for
 * unhandled exceptions, then fills the Mvx IoC container with managers: most as lazy singletons,
 * some as new-per-resolve types. It also fills a separate Singleton registry with factories, and
 * MoveSingletonsToMvx then copies every type installed there into Mvx. The order matters:
 * Singleton factories must be set before the move, and the steps after the move (pre-start code,
 * eagerly constructed singletons, the startup service) resolve services registered earlier. The
 * class also serves demo mode, loading its configuration from an embedded JSON resource and
 * mapping numeric program ids to localized names.
 */
using System;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers;
using CyveZo.App.Common;
using CyveZo.App.Tracking.External.Persistence;
using Gandalf.Managers;
using Gandalf.Managers.ProgramManager;
using Gandalf.Managers.ScanManager;
using CyveZo.App.Model.Managers.Scanning;
using CyveZo.App.Model.Managers.DFUScanningManager;
using CyveZo.App.Model.Managers.DFUScanningManager.Implementation;
using CyveZo.App.Tracking;
using CyveZo.App.Model.FirmwareUpdate;
using System.Globalization;
using CyveZo.App.Persistence;
using CyveZo.App.Cloud;
using CyveZo.App.HI.GATT;
using CyveZo.App.HI;
using CyveZo.App.Common.ErrorHandling;
using Gandalf.Favorites;
using CyveZo.App.HI.AudioProfile;
using CyveZo.App.Model.Configuration;
using System.IO;
using System.Reflection;
using CyveZo.App.Tracking.Gandalf;
using Gandalf.Nudging;
using Gandalf.Services;
using CyveZo.App.Model.Auracast.Manager;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Nudging;
using Gandalf.ViewModels.Help;
using Gandalf.ViewModels.OpenTok;
using Gandalf.Consent;
using Gandalf.Classes;
using Gandalf.Brands;
using Tracking.Gandalf.Persistence;
using Gandalf.ROS;
using CyveZo.XPlatform.RemoteCommunication.GNR;
using CyveZo.XPlatform.RemoteCommunication.Contracts;
using Gandalf.ROS.Common;
using Gandalf.Auracast;
using Gandalf.ROS.RSR;
using Gandalf.ROS.RFU;
using Gandalf.Services.Tracking;
using Gandalf.Accessory.Settings.Managers;
using Gandalf.Accessory.Settings.FlowNavigationEvents;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.Accessory.Scanning;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Migration;
using Gandalf.NavigationFlow;
using Gandalf.ViewModels.FittingRating;
using Gandalf.Migration.Tasks;
using Gandalf.Accessory.Demo;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Pairing.Managers;
using Gandalf.Accessory.FirmwareUpdate.Managers;
using Gandalf.Accessory.FirmwareUpdate.Interfaces;
using Gandalf.Accessory.Pairing.FlowNavigationEvents;
using Gandalf.Accessory.Pairing.ErrorDetection;
using Gandalf.Accessory.FirmwareUpdate.FlowNavigationEvents;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.PairingFlow;
using Gandalf.PairingFlow.ErrorDetection;
using Gandalf.FitPic.Interfaces;
using Gandalf.FitPic;
using Gandalf.EntryFlow;
using Gandalf.ViewModels.NPS;
using Gandalf.Terms;
using Gandalf.Managers.ChargingManager;
using Gandalf.ROS.RSR.StatusCode;
using Gandalf.ReceiverInEar;
using Gandalf.Managers.NPSManager;
using Gandalf.Managers.CustomBrandManager;
using Gandalf.Managers.VoipManager;
using Gandalf.Auracast.Pairing;
using Gandalf.Location;
using Gandalf.Home.SmartAdjust;
using Gandalf.ViewModels.Offline;
using CyveZo.App.Model.Managers.ConnectionStateManager;
using Gandalf.Managers.LocationPermissionsManager;
using Gandalf.Helpers;
using Gandalf.Models.Offline;
using Gandalf.Managers.StartupManager;
using Gandalf.ViewModels.SoundSettings;
using CyveZo.App.Model.Api;
using Gandalf.Managers.VolumeManager;
using Gandalf.Utils.MvxJson;
using Gandalf.Managers.HearingSystemManager;
using Gandalf.Services.Rfu;
using CyveZo.App.BLE.RemoteCommunication;
using Gandalf.Userexperience.Videocall;

namespace Gandalf
{
	/// <summary>
	/// Implements IDemoModeConfiguration so the instance itself can be handed to
	/// HearingModelFactory as the source of demo configuration and program-name translation.
	/// </summary>
	public class App : MvxApplication, IDemoModeConfiguration
	{
		/// <summary>
		/// Flags supplied by the platform host, stored for Initialize; both are passed to
		/// HearingModelFactory.
		/// </summary>
		readonly bool _runningInDevice;
		/// <summary>
		/// Also picks the startup service delay: 2 seconds on Android, 0 elsewhere.
		/// </summary>
		readonly bool _runningOnDroid;

		/// <summary>
		/// Demo configuration cache; stays null until the Configuration getter first succeeds.
		/// </summary>
		DemoModeConfiguration _demoConfiguration;

		/// <summary>
		/// Only stores the flags; no registration happens until MvvmCross calls Initialize.
		/// </summary>
		public App(bool runningInDevice, bool runningOnDroid)
		{
			_runningInDevice = runningInDevice;
			_runningOnDroid = runningOnDroid;
		}

		/// <summary>
		/// Runs once at startup; the registration order below is significant because eager
		/// constructions and resolves near the end depend on everything above them.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			// MvvmCross uses AppStart to decide the first navigation once setup completes.
			RegisterCustomAppStart<AppStart>();

			// LogManager is resolved only when an exception reaches this handler, not when the
			// handler is attached.
			AppDomain.CurrentDomain.UnhandledException += (sender, e) => {
				var logManager = Mvx.IoCProvider.GetSingleton<LogManager>();

				// ExceptionObject is typed as object; anything not derived from Exception is not
				// logged.
				if (e.ExceptionObject is Exception exception)
				{
					logManager.PresentException(
						exception,
						MessageLevel.Exit,
						LogSource.Exception
					);
				}
			};

			// Initialize ProgramManager
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<ProgramManager>());
			// IoCConstruct builds the type with its constructor dependencies from the container;
			// the lambda runs on first resolve, and that single instance is kept.
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<NudgingManager>());

			// Caches and flow/state managers are registered by concrete type only, so consumers
			// must ask for the class itself.
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<NudgingCache>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<RftCache>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<RsrCache>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<RsrRequestCache>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<RsrFlowManager>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<RfxFlowManager>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<NudgingStateManager>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<DialogViewModelStateManager>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<NudgingDialogViewModelStateManager>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<HelpViewModelStateManager>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<TAStateManager>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<RfuFlowManager>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<ConsentFlowManager>());

			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<FavoriteManager>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<ADLManager>());
			// Built with new rather than IoCConstruct, so no constructor injection takes place.
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => new Gandalf.ViewModels.Common.HomeNotificationData());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.IoCConstruct<Mfi2Checker>());

			// These interface registrations resolve the concrete singletons registered above, so
			// IProgramManager and ProgramManager (and likewise the favorite and nudging pairs)
			// hand out one shared instance instead of two.
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IProgramManager>(() => Mvx.IoCProvider.Resolve<ProgramManager>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IFavoriteManager>(() => Mvx.IoCProvider.Resolve<FavoriteManager>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INudgingManager>(() => Mvx.IoCProvider.Resolve<NudgingManager>());

			// Interface-to-implementation pairs; the container constructs the implementation on
			// first resolve of the interface and reuses it afterwards.
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMigrationManager, MigrationManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILocationManager, LocationManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IChargingManager, ChargingManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IReceiverInEarManager, ReceiverInEarManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IStartupManager, StartupManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISmartAdjustmentManager, SmartAdjustmentManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IBatteryStatusService, BatteryStatusService>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INavigationFlowManager, AutoNavigationFlowManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IFittingRatingNavigationManager, FittingRatingNavigationManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IFittingRatingRepository, FittingRatingRepository>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ICustomBrandManager, CustomBrandManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITermsManager, TermsManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDHRManager, DHRManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDHRRepository, DHRRepository>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IFeatureFilterHelper, FeatureFilterHelper>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISessionIDsGenerator, SessionIDsGenerator>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IFavoriteExecuter, FavoriteExecuter>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IFavoriteLocationManager, FavoriteLocationManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IVideoCallManager, WebRTCManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDfuScanningManager, DfuScanningManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IFirmwareUpdateManager, FirmwareUpdateManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IBadgeManager, BadgeManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IVoipCloudWrapper, VoipCloudWrapper>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IEntryFlowManager, EntryFlowManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INPSManager, NPSManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INPSFlowEvents, NPSFlowEvents>();

			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAccessoryManager, AccessoryManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDemoAccessoryManager, DemoAccessoryManager>();

			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAccessoryPairingManager, AccessoryPairingManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAccessoryPairingFlowNavigationEvents, AccessoryPairingFlowNavigationEvents>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAccessoryPairingFlowErrorReporter, AccessoryPairingFlowErrorReporter>();

			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAccessoryFirmwareUpdateManager, AccessoryFirmwareUpdateManager>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAccessoryFirmwareUpdateFlowNavigationEvents, AccessoryFirmwareUpdateFlowNavigationEvents>();

			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAccessorySettingsFlowNavigationEvents, AccessorySettingsNavigationEvents>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAccessorySettingsManager, AccessorySettingsManager>();

			// RegisterType yields a new instance on every resolve, unlike the lazy singletons
			// around it.
			Mvx.IoCProvider.RegisterType<IPairingFlowHelperFunctions, PairingFlowHelperFunctions>();
			Mvx.IoCProvider.RegisterType<IHelpUserToReturnToAppAfterMFiPairingService, HelpUserToReturnToAppAfterMFiPairingService>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPairingFlowNavigationEvents, PairingFlowNavigationEvents>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPairingFlowErrorReporter, PairingFlowErrorReporter>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPairingFlowManager, PairingFlowManager>();

			// Same pattern for the FenreVioPic pair: helper functions per resolve, navigation
			// events as one shared instance.
			Mvx.IoCProvider.RegisterType<FenreVioPicHelperFunctions, FitPicHelperFunctions>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<FenreVioPicFlowNavigationEvents, FitPicFlowNavigationEvents>();

			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IViewModelEvents, ViewModelEvents>();

			WhatsNewFeature.Setup();

			// Per-resolve registrations, so each consumer holds its own hearing system and volume
			// manager instance.
			Mvx.IoCProvider.RegisterType<IHearingSystemManager, HearingSystemManager>();
			Mvx.IoCProvider.RegisterType<IVolumeManager, VolumeManager>();

			Mvx.IoCProvider.RegisterType<IMvxJsonConverter, MvxJsonConverter>(); // Register MvvmCross JsonConverter

			Mvx.IoCProvider.RegisterType<IVoipPermissionsBadgeManager, VoipPermissionsBadgeManager>();

			Mvx.IoCProvider.RegisterType<IEventPersistence, EventPersistence>();

			// From here the separate Singleton registry receives factories keyed by type;
			// LazySingletonFactory wraps a construction delegate, so nothing is built at this
			// point.
			Singleton.Set<IConnectionManagerConfiguration>(new LazySingletonFactory(() => Mvx.IoCProvider.IoCConstruct<ConnectionConfigurationManager>()));
			Singleton.Set<IGATTDescriptionManager>(new BLENameManagerFactory());
			Singleton.Set<IHIPlatformDeviceManager>(new HIPlatformDeviceManagerFactory());
			Singleton.Set<IFavoritesDataAccess>(new FavoritesDataAccessPersistenceFactory());
			Singleton.Set<IConnectionManager>(new ConnectionManagerFactory());
			Singleton.Set<ParameterCache>(new LazySingletonFactory(() => new ParameterCache()));
			Singleton.Set<FinderLocationManager>(new LazySingletonFactory(() => Mvx.IoCProvider.IoCConstruct<FinderLocationManager>()));
			Singleton.Set<ICloudManager>(new CloudManagerFactory());
			Singleton.Set<CyveZo.App.Model.Consent.IConsentManager>(new LazySingletonFactory(() => Mvx.IoCProvider.IoCConstruct<ConsentManager>()));

			// Both JSON configurations are loaded from embedded resources before the hearing model
			// factory, which takes a HearingInstrumentCheckerFactory, is registered.
			HearingInstrumentCheckerJSON.LoadHearingInstrumentCheckerJson(Config.LoadJson<Connectivity>("Resources.HearingInstrumentChecker.json"));
			CommonCheckerJSON.LoadCommonCheckerJson(Config.LoadJson<CommonBrand>("Resources.common_conf.json"));

			// Passes this instance as the demo mode configuration, together with both platform
			// flags.
			Singleton.Set<IHearingModel>(new HearingModelFactory(_runningInDevice, _runningOnDroid, this, new HearingInstrumentCheckerFactory()));
			Singleton.Set<IBleScanManager>(new BleScanManagerFactory());
			Singleton.Set<IAccessoryManager>(new AccessoryManagerFactory());

			// The concrete scan manager is registered so the next registration can receive it as
			// its first lambda argument.
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<AccessoryScanManager, AccessoryScanManager>();
			// Callers of IAccessoryScanManager get an AccessoryScanManagerGuardProxy wrapping the
			// concrete manager and the hearing model; the lambda runs only on first resolve, so
			// IHearingModel, set in the Singleton registry above, must be resolvable in Mvx by
			// then.
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAccessoryScanManager, AccessoryScanManager, IHearingModel>((scanService, hearingModel) =>
			{
				IAccessoryScanManager accessoryScanManager = new AccessoryScanManagerGuardProxy(scanService, hearingModel);

				return accessoryScanManager;
			});

			Mvx.IoCProvider.RegisterType<IAuracastPasswordCache, AuracastPasswordCache>();
			Singleton.Set<IAuracastManager>(new AuracastManagerFactory());
			Singleton.Set<IAuracastIntroductoryManager>(new AuracastIntroductoryManagerFactory());

			// If reading Config.DefaultConfiguration or building the factory throws, no
			// ConfigurationManager is set and initialization continues without it.
			try
			{
				Singleton.Set<ConfigurationManager>(new ConfigurationManagerFactory(Config.DefaultConfiguration));
			}
			catch (Exception)
			{
				// Exception ignored
			}

			// Move all singletons (Managers) from current Singleton implementation to XplatMvx IoCProvider
			MoveSingletonsToMvx();

			//Configuration
			Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());

			// Trackers are registered after the move, so their constructor dependencies can come
			// from types copied over from the Singleton registry.
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITracker>(() => Mvx.IoCProvider.IoCConstruct<Tracker>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IWatchTracker>(() => Mvx.IoCProvider.IoCConstruct<WatchTracker>());

			// The external transport service is registered only when IEventPersistence can be
			// resolved; the RegisterType call above makes that true here.
			if (Mvx.IoCProvider.CanResolve<IEventPersistence>())
            {
				Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IExternalTrackerTransportService, ExternalTrackerTransportService>();
			}

			// Runs after the move and the tracker registrations because GeneralCode resolves
			// managers immediately.
			ExecuteCodeBeforeAppStart();

			// ConstructAndRegisterSingleton builds the instance right away rather than lazily, so
			// all its dependencies must already be registered at this point.
			Mvx.IoCProvider.ConstructAndRegisterSingleton<CyveZo.App.Model.Managers.IConnectionStateManager, ConnectionStateManager>();
			Mvx.IoCProvider.ConstructAndRegisterSingleton<ILocationPermissionsManager, LocationPermissionsManager>();

			// Constructed eagerly, resolving IStartupManager and IAppStateManager now; the
			// TimeSpan is the platform-dependent delay, 2 seconds when _runningOnDroid is true.
			Mvx.IoCProvider.RegisterSingleton<IStartupService>(new Services.StartupService.StartupService(
						Mvx.IoCProvider.Resolve<IStartupManager>(),
						Mvx.IoCProvider.Resolve<IAppStateManager>(),
						TimeSpan.FromSeconds(_runningOnDroid ? 2 : 0)));
		}

		/// <summary>
		/// Bridges the Singleton registry into Mvx. StartUp is awaited synchronously so
		/// ManagerTypesInstalled is complete before iteration; each type then gets a Mvx singleton
		/// whose delegate fetches the instance from Singleton.Get on first resolve.
		/// </summary>
		void MoveSingletonsToMvx()
		{
			Singleton.StartUp().Wait();

			foreach (Type type in Singleton.ManagerTypesInstalled)
			{
				// The foreach variable is scoped per iteration, so each lambda captures its own
				// type. For example, a resolve of IHearingModel calls
				// Singleton.Get(typeof(IHearingModel)) and blocks on its result.
				Mvx.IoCProvider.RegisterSingleton(type, () => Singleton.Get(type).GetAwaiter().GetResult());
			}
		}

		/// <summary>
		/// Code executed before startup, WARNING!!! Manager should be initialized at startup nodes (e.g. CompleteFitting etc.)
		/// </summary>
		private void ExecuteCodeBeforeAppStart()
		{
			// General setup first, then debug hooks, then the calendar references; none of these
			// navigate.
			GeneralCode();
			DebugCode();
			PreventLinkerFromStrippingCommonLocalizationReferences();
		}

		private void PreventLinkerFromStrippingCommonLocalizationReferences()
		{
			// We don't use these ourselves but the properties reference them statically
			// so we need to prevent the linker from stripping them from the build
			// by referencing them first.
			_ = new PersianCalendar();
			_ = new ThaiBuddhistCalendar();
			_ = new UmAlQuraCalendar();
		}

		private void GeneralCode()
		{
			// Resolving here forces the DHR manager to be constructed now instead of on first use;
			// the returned instance is discarded.
			Mvx.IoCProvider.GetSingleton<IDHRManager>();

			Gandalf.Cross.Events.Queue.ActionQueueConfigurator.Initialize();

			// Three migration tasks are queued in this order and built through IoC so their
			// dependencies are injected; this method only adds them.
			var migrationManager = Mvx.IoCProvider.Resolve<IMigrationManager>();

			migrationManager.AddTask(Mvx.IoCProvider.IoCConstruct<PersistenceMigrationTask>());
			migrationManager.AddTask(Mvx.IoCProvider.IoCConstruct<OnboardingMigrationTask>());
			migrationManager.AddTask(Mvx.IoCProvider.IoCConstruct<AppRatingMigrationTask>());
		}

		private void DebugCode()
		{
		}

		/// <summary>
		/// Lazily loads and caches the demo configuration from the embedded JSON in the assembly
		/// that contains Resources.Strings. If that resource is missing, GetManifestResourceStream
		/// returns null and the StreamReader constructor throws, so the getter fails and the cache
		/// stays null.
		/// </summary>
		public DemoModeConfiguration Configuration
		{
			get
			{
				if (_demoConfiguration is null)
				{
					_demoConfiguration = DemoModeConfiguration.LoadDemoModeConfiguration(
						new StreamReader(
							typeof(Resources.Strings)
							.GetTypeInfo().Assembly
							.GetManifestResourceStream("Resources.DemoModeConfiguration.json")).ReadToEnd() ?? "");
				}
				return _demoConfiguration;
			}
		}

		/// <summary>
		/// Each access builds a new translator whose delegate maps a unified environment id to a
		/// localized program name; ids not listed map to null.
		/// </summary>
		public DemoModeProgramNameTranslator Translator => new DemoModeProgramNameTranslator(
															(unifiedEnvId, accessoryType) =>
															{
																// Only id 111 also looks at the accessory type: with
																// 111 and Streamer1 the result is
																// ProgramNameStreamerDemoTV1, while 111 with any
																// other type gives ProgramNameStreamerDemoTV2.
																return unifiedEnvId switch
																{
																	1 => Resources.Strings.ProgramNameAllAround,
																	2 => Resources.Strings.ProgramNameRestaurant,
																	3 => Resources.Strings.ProgramNameMusic,
																	4 => Resources.Strings.ProgramNameOutdoor,
																	12 => Resources.Strings.ProgramNameLecture,
																	51 => Resources.Strings.ProgramNameTraffic,
																	15 => Resources.Strings.ProgramNameBeastMode,
																	110 => Resources.Strings.ProgramNameAccessorySpouseMic,
																	111 => accessoryType is ProgramAccessoryType.Streamer1 ? Resources.Strings.ProgramNameStreamerDemoTV1 : Resources.Strings.ProgramNameStreamerDemoTV2,
																	_ => null,
																};
															});
	}

}
