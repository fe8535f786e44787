/*
 * Checks whether Google Play services can be used on the device, returning true only on success.
 * On failure it logs the reason. When the error is one the user can resolve and show is set, it
 * also displays the platform's error dialog.
 */
using Android.App;
using Android.Content.PM;


using Android.Gms.Common;

using CyveZo.App.Common.Logging;

namespace Gandalf.Droid.Platform.PlayService
{
    public static class PlayServiceHelper
    {
		private static readonly ILogger logger = LogProvider.LogManager.GetLogger(typeof(PlayServiceHelper));

		public static bool IsPlayServicesAvailable(Activity context, bool show)
        {
            var resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    if (show)
                        GoogleApiAvailability.Instance.GetErrorDialog(context, resultCode, 100).Show();
					logger.Error("Play Service Error: {0}", GoogleApiAvailability.Instance.GetErrorString(resultCode));
				}
                else
                {
                    logger.Error("Play Service does not start");
                }
                return false;
            }
            return true;
        }
    }
}
