using CyveZo.App.Cloud;
using Android.Content;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;

namespace Gandalf.Droid.Platform.Cloud;

public static class SetupCloud
{
    private static readonly ILogger logger = LogProvider.LogManager.GetLogger(typeof(SetupCloud));

    /// <summary>
    /// Sends registration info to the cloud to register the app and activate push notifications.
    /// </summary>
    /// <param name="context">The Droid Context</param>
    /// <param name="deviceId">The device ID.  This is assumed to be unencrypted.</param>
    /// <param name="pushDeviceToken">The push notification token of the device.</param>
    public static async Task RegisterWithCloud(Context context, string deviceId, string pushDeviceToken)
    {
        // The outer catch covers resolving the manager and building the registration info, while
        // the inner one covers only the registration call, so no failure escapes to the caller.
        try
        {
            ICloudManager cloudManager = await Singleton.Get<ICloudManager>();
            Task registerTask = cloudManager.RegisterAppAsync(await AppRegistrationInfo.CreateAsync(new AndroidDeviceInfo(deviceId, pushDeviceToken, context)));
            try
            {
                await registerTask;
            }
            catch (NoNetworkException nNExc)
            {
                logger.Error(nNExc, "Exception thrown in SetupCloud.RegisterWithCloud.");

            }
            catch (Exception exc)
            {
                logger.Error(exc, "Exception thrown in SetupCloud.RegisterWithCloud.");
            }
        }
        catch (Exception exc)
        {
            logger.Error(exc, "Exception thrown in SetupCloud.RegisterWithCloud.");
        }
    }
}
