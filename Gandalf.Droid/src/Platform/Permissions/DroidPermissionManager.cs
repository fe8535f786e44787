/*
 * Checks and requests Android location and Bluetooth runtime permissions for the given context.
 * The constructor fixes which permission names apply to the running OS version, and the properties
 * and request methods all work from those arrays. LocationPermissionRequestIsDisabled changes only
 * when UpdatePermissionParameters is called with an activity. RequestLocationTurnOn opens the
 * system location settings rather than asking for a permission.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Gandalf.Classes;
using H.Mobile;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.Droid.Platform.Permissions
{

    public class DroidPermissionManager : IPermissionManager
    {
        private readonly Context _context;
        private readonly string[] _locationPermission;
        private readonly string[] _bluetoothPermissions;

        public DroidPermissionManager(Context context)
        {
            _context = context;
            // Below Android 12 this array stays null, which both Bluetooth members treat as
            // nothing to check or request.
            if (H.Mobile.Platform.IsAndroid_12_OrAbove)
            {
                _bluetoothPermissions = new[]
                {
                    global::Android.Manifest.Permission.BluetoothConnect,
                    global::Android.Manifest.Permission.BluetoothScan
                };
            }

            // Background location joins the list only when IsAndroid_10 holds; every other version
            // asks for fine and coarse only.
            if (H.Mobile.Platform.IsAndroid_10)
            {
                _locationPermission = new[]
                {
                    global::Android.Manifest.Permission.AccessFineLocation,
                    global::Android.Manifest.Permission.AccessCoarseLocation,
                    global::Android.Manifest.Permission.AccessBackgroundLocation,
                };
            }
            else
            {
                _locationPermission = new[]
                {
                    global::Android.Manifest.Permission.AccessFineLocation,
                    global::Android.Manifest.Permission.AccessCoarseLocation
                };
            }
        }

        /// <summary>
        /// At least one granted permission is enough; for example, coarse alone counts as granted.
        /// </summary>
        public bool LocationPermissionIsGranted => _locationPermission.Any(p =>
            AndroidX.Core.Content.ContextCompat.CheckSelfPermission(_context, p) == Android.Content.PM.Permission.Granted);

        public bool BluetoothPermissionsAreEnabled
        {
            get
            {
                // Apps targeting below API 31 (S), or running below Android 12, always report
                // Bluetooth as enabled.
                if (_context.ApplicationInfo.TargetSdkVersion < BuildVersionCodes.S || _bluetoothPermissions == null)
                {
                    return true;
                }

                // Unlike location, every Bluetooth permission must be granted.
                return _bluetoothPermissions.All(p =>
                    AndroidX.Core.Content.ContextCompat.CheckSelfPermission(_context, p) == Android.Content.PM.Permission.Granted);
            }
        }

        public bool LocationPermissionRequestIsDisabled { get; private set; }

        public void RequestLocationPermissions(object activity)
        {
            if (activity is not Activity a)
            {
                return;
            }

            // Request code 1 identifies this request in the activity's permission result callback;
            // Bluetooth uses 2.
            global::AndroidX.Core.App.ActivityCompat.RequestPermissions(a, _locationPermission, 1);
        }

        public void UpdatePermissionParameters(object activity)
        {
            if (activity is not Activity act)
            {
                return;
            }

            // True when no location permission is granted and the system reports no rationale for
            // at least one of them.
            LocationPermissionRequestIsDisabled = !LocationPermissionIsGranted && _locationPermission.Any(p => !AndroidX.Core.App.ActivityCompat.ShouldShowRequestPermissionRationale(act, p));
        }

        public void RequestBluetoothPermission()
        {
            if (_context.ApplicationInfo.TargetSdkVersion >= BuildVersionCodes.S && _bluetoothPermissions != null)
            {
                // Uses MAUI's current activity, not the stored context, since a permission request
                // needs an activity.
                AndroidX.Core.App.ActivityCompat.RequestPermissions(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, _bluetoothPermissions, 2);
            }
        }

        public void RequestLocationTurnOn()
        {
            Intent settingsIntent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            // NewTask is added only from API 28 (P) upward.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
            {
                settingsIntent = settingsIntent.AddFlags(ActivityFlags.NewTask);
            }

            _context.StartActivity(settingsIntent);
        }
    }
}
