/*
 * Runs push-token registration as background work. EnqueueRegistration queues the job under a
 * fixed id. OnHandleWork skips everything when the cloud is disabled; otherwise it fetches the
 * push token and, if it is not blank, stores it in the "default" preferences and registers with
 * the cloud using a device id kept in the same preferences.
 */
using System;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Gandalf.Droid.Platform.Cloud;
using MvvmCross;
using CyveZo.App.Common.Logging;
using static CyveZo.App.Model.HearingInstrumentCheckerJSON;
using Class = Java.Lang.Class;

namespace Gandalf.Droid.Platform.Notifications
{
    [Service(Permission = "android.permission.BIND_JOB_SERVICE", Exported = true)]
    public class RegistrationScheduler : JobIntentService
    {
        /// <summary>
        /// JobIntentService expects the same job id every time for the same service class.
        /// </summary>
        private const int RegistrationJobId = 1000;
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RegistrationScheduler>();
        
        public static void EnqueueRegistration(Context context)
        {
            EnqueueWork(context, Class.FromType(typeof(RegistrationScheduler)), RegistrationJobId, new Intent(context, typeof(RegistrationScheduler)));
        }

        /// <summary>
        /// The work is waited for here, so the job counts as done only once registration has
        /// finished.
        /// </summary>
        protected override void OnHandleWork(Intent intent)
        {
            try
            {
                logger.Debug($"{nameof(OnHandleWork)} : {nameof(HearingInstrumentCheckerData.CloudDisabled)}={HearingInstrumentCheckerData.CloudDisabled}");

                if (HearingInstrumentCheckerData.CloudDisabled)
                {
                    return;
                }

                // Blocking is acceptable because JobIntentService runs OnHandleWork on a
                // background thread.
                var token = Mvx.IoCProvider.Resolve<IPushNotificationReceiver>().GetToken().GetAwaiter().GetResult();

                if (!string.IsNullOrWhiteSpace(token))
                {
                    StoreRegistrationToken(token);
                    SendRegistrationToAppServerAsync(token).GetAwaiter().GetResult();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, $"{nameof(RegistrationScheduler)}");
            }
        }

        void StoreRegistrationToken(string? token)
        {
            logger.Debug($"{nameof(StoreRegistrationToken)} : {nameof(token)} present={!string.IsNullOrEmpty(token)}");
            // Commit writes the token synchronously, before registration runs.
            GetSharedPreferences("default", FileCreationMode.Private)
                ?.Edit()
                ?.PutString("Token", token)
                ?.Commit();
        }

        private async System.Threading.Tasks.Task SendRegistrationToAppServerAsync(string? token)
        {
            logger.Debug($"{nameof(SendRegistrationToAppServerAsync)} : {nameof(token)} present={!string.IsNullOrEmpty(token)}");
            var prefs = GetSharedPreferences("default", FileCreationMode.Private);

            // The GUID fallback applies only to a blank token, which OnHandleWork already filters
            // out.
            var localToken = string.IsNullOrWhiteSpace(token) ? Guid.NewGuid().ToString() : token;

            string? deviceID = prefs?.GetString("DeviceID", default);
            // The device id is generated once and then reused on every later registration.
            if (deviceID is null)
            {
                prefs?.Edit()?.PutString("DeviceID", deviceID = Guid.NewGuid().ToString())?.Commit();
            }

            await SetupCloud.RegisterWithCloud(ApplicationContext, deviceID, localToken);
        }
    }
}
