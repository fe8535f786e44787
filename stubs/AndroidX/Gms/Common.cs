// Stand-in for Google Play services base (Android.Gms.Common, Android.Gms.Common.Apis): the services are present on this device.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Android.Gms.Common
{
    [Register("com/google/android/gms/common/ConnectionResult")]
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int SignInRequired = 4;
        public const int ResolutionRequired = 6;
        public const int NetworkError = 7;
        public const int InternalError = 8;
        public const int ServiceInvalid = 9;
        public const int Canceled = 13;
        public const int Timeout = 14;
        public const int ApiUnavailable = 16;
        public const int ServiceUpdating = 18;

        public ConnectionResult(int statusCode) { ErrorCode = statusCode; }

        public int ErrorCode { get; }
        public bool IsSuccess => ErrorCode == Success;
        /// <summary>
        /// In Play services, HasResolution depends on whether a resolution PendingIntent is
        /// present. This stub ties it to code 6 alone.
        /// </summary>
        public bool HasResolution => ErrorCode == ResolutionRequired;
    }

    /// <summary>Reports on the Play services of this device.</summary>
    [Register("com/google/android/gms/common/GoogleApiAvailability")]
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>The status of the device's Play services; the host may set it (Success by default).</summary>
        public static int DeviceStatus { get; set; } = ConnectionResult.Success;

        /// <summary>
        /// The context is ignored. The answer is only the static DeviceStatus, not a check of the
        /// device.
        /// </summary>
        public virtual int IsGooglePlayServicesAvailable(Context context) => DeviceStatus;

        public virtual bool IsUserResolvableError(int errorCode) =>
            errorCode == ConnectionResult.ServiceMissing || errorCode == ConnectionResult.ServiceVersionUpdateRequired ||
            errorCode == ConnectionResult.ServiceDisabled || errorCode == ConnectionResult.ServiceInvalid;

        public virtual string GetErrorString(int errorCode) => errorCode switch
        {
            ConnectionResult.Success => "SUCCESS",
            ConnectionResult.ServiceMissing => "SERVICE_MISSING",
            ConnectionResult.ServiceVersionUpdateRequired => "SERVICE_VERSION_UPDATE_REQUIRED",
            ConnectionResult.ServiceDisabled => "SERVICE_DISABLED",
            ConnectionResult.ServiceInvalid => "SERVICE_INVALID",
            ConnectionResult.ServiceUpdating => "SERVICE_UPDATING",
            _ => "UNKNOWN_ERROR_CODE(" + errorCode + ")",
        };

        /// <summary>
        /// For codes that are not user resolvable, Play services returns null. This stub always
        /// returns a dialog that only shows the error string.
        /// </summary>
        public virtual Dialog GetErrorDialog(Activity activity, int errorCode, int requestCode)
        {
            var dialog = new Dialog(activity);
            dialog.SetContentView(new Android.Widget.TextView(activity) { Text = GetErrorString(errorCode) });
            return dialog;
        }
    }
}

namespace Android.Gms.Common.Apis
{
    [Register("com/google/android/gms/common/api/Api")]
    public sealed class Api : Java.Lang.Object
    {
        internal Api(string name) { Name = name; }
        public string Name { get; }
    }

    [Register("com/google/android/gms/common/api/Status")]
    public sealed class Statuses : Java.Lang.Object
    {
        public Statuses(int statusCode) { StatusCode = statusCode; }
        public int StatusCode { get; }
        public bool IsSuccess => StatusCode == CommonStatusCodes.Success;
        public bool HasResolution => StatusCode == CommonStatusCodes.ResolutionRequired;

        /// <summary>Shows the system dialog that resolves the problem; its answer arrives in the activity's OnActivityResult.</summary>
        public void StartResolutionForResult(Activity activity, int requestCode) => ResolutionRequest = (activity, requestCode);

        /// <summary>
        /// StartResolutionForResult only records the activity and request code here. No dialog is
        /// shown, and OnActivityResult is never called.
        /// </summary>
        public (Activity Activity, int RequestCode)? ResolutionRequest { get; private set; }
    }

    public static class CommonStatusCodes
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;
        public const int NetworkError = 7;
        public const int InternalError = 8;
        public const int Canceled = 16;
    }

    /// <summary>A client of the Play services APIs it was built with.</summary>
    [Register("com/google/android/gms/common/api/GoogleApiClient")]
    public class GoogleApiClient : Java.Lang.Object
    {
        readonly List<Api> apis;

        GoogleApiClient(Context context, List<Api> apis)
        {
            Context = context;
            this.apis = apis;
        }

        public Context Context { get; }
        public bool IsConnected { get; private set; }
        public bool HasApi(Api api) => apis.Contains(api);

        /// <summary>
        /// Connecting is synchronous and fires no connection callbacks, unlike the asynchronous
        /// Play services client.
        /// </summary>
        public void Connect() => IsConnected = true;
        public void Disconnect() => IsConnected = false;

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly List<Api> apis = new List<Api>();

            public Builder(Context context) { this.context = context; }

            public Builder AddApi(Api api)
            {
                apis.Add(api);
                return this;
            }

            public GoogleApiClient Build() => new GoogleApiClient(context, apis);
        }
    }
}
