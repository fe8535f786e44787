/*
 * Firebase messaging service that supplies the app's push token and forwards incoming push data.
 * Initialize and OnNewToken both queue a registration job through RegistrationScheduler;
 * Initialize does so only when Google Play Services are available. GetToken serves the cached
 * token or asks Firebase for it. OnMessageReceived passes each message's data dictionary to the
 * shared push handler without awaiting it. The handler is resolved from MvvmCross when the type is
 * first used, so the container must be ready before the service starts.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Firebase.Messaging;
using Gandalf.Droid.Platform.PlayService;
using Gandalf.Extensions;
using MvvmCross;
using CyveZo.App.Common.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace Gandalf.Droid.Platform.Notifications
{
    [Service(Exported = false, DirectBootAware = true, Enabled = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class PushNotificationReceiver : FirebaseMessagingService, IPushNotificationReceiver
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<PushNotificationReceiver>();
        private static readonly IPushNotificationHandler PushNotificationHandler = Mvx.IoCProvider.Resolve<IPushNotificationHandler>();

        public PushNotificationPlatform Platform => PushNotificationPlatform.Firebase;

        public void Initialize(Context context)
        {
            Logger.Debug($"{nameof(Initialize)}");

            if (PlayServiceHelper.IsPlayServicesAvailable(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, false))
            {
                RegistrationScheduler.EnqueueRegistration(context);
            }
            else
            {
                Logger.Error($"{nameof(Initialize)} : Google Play Services not available");
            }
        }

        // Cached token, set by OnNewToken or GetToken. It is per instance, so each instance
        // fetches its own token on the first GetToken call.
        private string _currentToken;

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);

            _currentToken = token;
            Logger.Debug("New Firebase Registration Token: {0}", token);

            // register token with RendezVous
            RegistrationScheduler.EnqueueRegistration(Application.ApplicationContext);

        }

        public async Task<string> GetToken()
        {
            // A Firebase failure is logged and leaves the cache as it was, so the method may
            // return null or empty.
            if (string.IsNullOrEmpty(_currentToken))
            {
                try
                {
                    var instanceIdTask = Firebase.Messaging.FirebaseMessaging.Instance.GetToken();
                    // The Java task result is cast to Java.Lang.String, and a null or other result
                    // leaves the cache empty.
                    var instanceId = await instanceIdTask as Java.Lang.String;
                    if (instanceId != null)
                    {
                        _currentToken = instanceId.ToString();
                    }
                }
                catch (Java.Lang.Exception e)
                {
                    Logger.Error(e, "Firebase token retrieval failed.");
                }
            }

            Logger.Debug("Firebase Registration Token: {0}", _currentToken);

            return _currentToken;
        }
        #region Push
        public override void OnMessageReceived(RemoteMessage message)
        {
            Logger.Debug($"{nameof(OnMessageReceived)} : Notification message from {{0}} with priority={{1}}", message.From, message.Priority);
            // Fire-and-forget keeps this callback from blocking on the handler.
            PushNotificationHandler.HandleMessage(message.Data).FireAndForgetSafeAsync();
        }
        #endregion

    }
}
