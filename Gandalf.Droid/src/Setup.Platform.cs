/*
 * Registers Android implementations against the app's service interfaces in the MvvmCross
 * container, so shared code reaches platform behaviour through those interfaces. The
 * ResourceManager is registered as an existing instance. Every other entry is lazy: it is
 * constructed on its first Resolve, and that instance is reused afterwards. The order of the list
 * does not decide construction order, because each dependency is built when it is first resolved.
 * Two entries use factories: logging comes from PlatformSingletons, and IVibration reuses the
 * IVibrationAdvanced instance.
 */
using Gandalf.AppDeprecation;
using Gandalf.Classes;
using Gandalf.Droid.Areas.FitPic.EarDetection;
using Gandalf.Droid.Areas.PairingFlow;
using Gandalf.Droid.Areas.Personal.ROS;
using Gandalf.Droid.Cross;
using Gandalf.Droid.Helpers.Graphics;
using Gandalf.Droid.Platform;
using Gandalf.Droid.Platform.AppDeprecation;
using Gandalf.Droid.Platform.AppLauncher;
using Gandalf.Droid.Platform.AudioPlayer;
using Gandalf.Droid.Platform.Call;
using Gandalf.Droid.Platform.Cloud;
using Gandalf.Droid.Platform.DirectStreaming;
using Gandalf.Droid.Platform.LocalNotification;
using Gandalf.Droid.Platform.Notifications;
using Gandalf.Droid.Platform.OpenUrl;
using Gandalf.Droid.Platform.Permissions;
using Gandalf.Droid.Platform.Vibration;
using Gandalf.Droid.Platform.VoIP;
using Gandalf.FitPic.Interfaces;
using Gandalf.Helpers;
using Gandalf.Helpers.Graphics;
using Gandalf.Managers;
using Gandalf.Managers.NotificationPermission;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.Managers.VoipManager;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ROS.Common;
using Gandalf.Utils;
using Gandalf.ViewModels;
using MvvmCross.IoC;

namespace Gandalf.Droid
{
    public partial class Setup
    {
        /// <summary>
        /// The Android implementations of the services the app resolves, each built on first use.
        /// </summary>
        private static void RegisterPlatformServices(IMvxIoCProvider iocProvider)
        {
            // The platform's settings table (StringsOS), read through the container as the ResourceManager.
            iocProvider.RegisterSingleton(global::Resources.Droid.StringsOS.ResourceManager);
            // The two-type form builds the class through constructor injection from the container
            // on first resolve. Every constructor parameter must be resolvable by then, or that
            // first Resolve throws.
            iocProvider.LazyConstructAndRegisterSingleton<IAppInfo, DroidAppInfo>();
            iocProvider.LazyConstructAndRegisterSingleton<IAppDeprecated, AppDeprecatedDroid>();
            iocProvider.LazyConstructAndRegisterSingleton<IAppLauncher, DroidAppLauncher>();
            iocProvider.LazyConstructAndRegisterSingleton<IAppRatingManager, Platform.AppRatingManager.AppRatingManager>();
            iocProvider.LazyConstructAndRegisterSingleton<IAudioPlayer, AudioPlayer>();
            iocProvider.LazyConstructAndRegisterSingleton<ICallManager, DroidCallManager>();
            iocProvider.LazyConstructAndRegisterSingleton<ICrossPlatformPermissions, CrossPlatformPermissions>();
            iocProvider.LazyConstructAndRegisterSingleton<IDeviceBondedHandler, DeviceBondedHandler>();
            iocProvider.LazyConstructAndRegisterSingleton<IDeviceInfoManager, DroidDeviceInfoManager>();
            iocProvider.LazyConstructAndRegisterSingleton<IDirectStreamingManager, DroidDirectStreamingManager>();
            iocProvider.LazyConstructAndRegisterSingleton<IEarDetection, DroidEarDetection>();
            // Here the service type is the FenreVioPicManager class itself rather than an
            // interface, so consumers must resolve that exact type.
            iocProvider.LazyConstructAndRegisterSingleton<FenreVioPicManager, Areas.FitPic.DroidFitPicManager>();
            iocProvider.LazyConstructAndRegisterSingleton<IFenlarioEnhanceSelectAppLauncher, FenlarioEnhanceSelectAppLauncher>();
            iocProvider.LazyConstructAndRegisterSingleton<IFullScreenIntentPermission, DroidFullScreenIntentPermission>();
            iocProvider.LazyConstructAndRegisterSingleton<IGraphicsHelper, DroidGraphicsHelper>();
            iocProvider.LazyConstructAndRegisterSingleton<IHomeViewModelProvider, PlatfromHomeViewModelProvider>();
            iocProvider.LazyConstructAndRegisterSingleton<ILocalNotification, DroidLocalNotification>();
            // The container keeps whatever PlatformSingletons.LoggingManager returns at the first
            // resolve and hands that object out from then on.
            iocProvider.LazyConstructAndRegisterSingleton<Gandalf.Managers.LoggingManager.ILoggingManager>(() => PlatformSingletons.LoggingManager);
            iocProvider.LazyConstructAndRegisterSingleton<INotificationCreationManager, DroidNotificationCreationManager>();
            iocProvider.LazyConstructAndRegisterSingleton<INotificationPermissionManager, DroidNotificationPermissionManager>();
            iocProvider.LazyConstructAndRegisterSingleton<IOpenUrlService, DroidOpenUrlService>();
            iocProvider.LazyConstructAndRegisterSingleton<IPairingFlowAppLauncher, DroidPairingFlowAppLauncher>();
            iocProvider.LazyConstructAndRegisterSingleton<IPermissionManager, DroidPermissionManager>();
            iocProvider.LazyConstructAndRegisterSingleton<IPushNotificationReceiver, PushNotificationReceiver>();
            iocProvider.LazyConstructAndRegisterSingleton<IPushNotificationHandler, PushNotificationHandler>();
            // Both phone call permission variants are registered side by side. Which one applies
            // is decided by whoever resolves them.
            iocProvider.LazyConstructAndRegisterSingleton<IPhoneCallPermissionsSdk30AndBelow, PhoneCallPermissionsSdk30AndBelow>();
            iocProvider.LazyConstructAndRegisterSingleton<IPhoneCallPermissionsSdk31AndAbove, PhoneCallPermissionsSdk31AndAbove>();
            iocProvider.LazyConstructAndRegisterSingleton<IRosNotificationChecker, DroidRosNotificationChecker>();
            iocProvider.LazyConstructAndRegisterSingleton<ITouchSound, DroidTouchSound>();
            iocProvider.LazyConstructAndRegisterSingleton<IVibrationAdvanced, Vibration>();
            // Resolves IVibrationAdvanced and casts the result, so IVibration and
            // IVibrationAdvanced share one Vibration object. The cast throws if IVibrationAdvanced
            // is registered to any class other than Vibration.
            iocProvider.LazyConstructAndRegisterSingleton<IVibration>(() => (Vibration)iocProvider.Resolve<IVibrationAdvanced>());
            iocProvider.LazyConstructAndRegisterSingleton<IVoipAudioManager, DroidVoipAudioManager>();
            iocProvider.LazyConstructAndRegisterSingleton<IVoipManager, DroidVoipCallManager>();
            iocProvider.LazyConstructAndRegisterSingleton<IVoipTester, DroidVoipTester>();
            iocProvider.LazyConstructAndRegisterSingleton<IDroidVoipCallingPrepManager, DroidVoipCallingPrepManager>();
            iocProvider.LazyConstructAndRegisterSingleton<IWebRTCFactory, OpenTokDroidFactory>();
            iocProvider.LazyConstructAndRegisterSingleton<IWhatsNewRepository, Gandalf.Features.WhatsNew.Data.Implementations.DroidWhatsNewRepository>();
        }
    }
}
