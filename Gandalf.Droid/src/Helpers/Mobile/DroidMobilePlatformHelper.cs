/*
 * Asks the user to switch on Bluetooth or location, stops the location foreground service and
 * kills the process. The Bluetooth request shows the system enable dialog with request code
 * REQUEST_ENABLE_BT. It then waits on RequestTurnOnBluetoothServiceTaskCompletionSource, so the
 * await only returns once that source is completed from outside this class.
 */
using Android.Bluetooth;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using H.Interfaces;
using Gandalf.Droid.Platform.BLE;
using Gandalf.Droid.Platform.Location;
using System;
using System.Threading.Tasks;
using CyveZo.App.Common;

namespace Gandalf.Droid.Helpers.Mobile
{
    public class DroidMobilePlatformHelper : IMobilePlatformHelper.IDroidMobilePlatformHelper
    {
        /// <summary>
        /// Request code passed to StartActivityForResult for the enable-Bluetooth dialog; an
        /// activity result carrying this code belongs to that dialog.
        /// </summary>
        public const int REQUEST_ENABLE_BT = 1340;

        internal static readonly CyveZo.App.Common.Logging.ILogger Logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<DroidMobilePlatformHelper>();

        public bool CanRequestTurnOnBluetooth()
        {
            return true;
        }

        /// <summary>
        /// Replaced on every call to RequestTurnOnBluetoothService. Only its completion matters;
        /// the value it is completed with is never read.
        /// </summary>
        public TaskCompletionSource<object> RequestTurnOnBluetoothServiceTaskCompletionSource { get; private set; }

        public async Task<bool> RequestTurnOnBluetoothService()
        {
            // A request that is still pending is released with false first, so its awaiting caller
            // does not hang once the field points to a new source.
            RequestTurnOnBluetoothServiceTaskCompletionSource?.TrySetResult(false);

            RequestTurnOnBluetoothServiceTaskCompletionSource = new TaskCompletionSource<object>();

            var IsBluetoothEnabled = BluetoothAdapter.DefaultAdapter.IsEnabled;

            if(!IsBluetoothEnabled)
            {
                var enableIntent = new Intent(BluetoothAdapter.ActionRequestEnable);
                Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.StartActivityForResult(enableIntent, REQUEST_ENABLE_BT);

                // Awaited only when Bluetooth was off. If it was already on, the method returns at
                // once without showing any dialog.
                await RequestTurnOnBluetoothServiceTaskCompletionSource.Task;
            }

            // The adapter is queried again, so the result is the real state after the dialog, for
            // example false if the user declined.
            return BluetoothAdapter.DefaultAdapter.IsEnabled;
        }

        public async Task RequestTurnOnLocationServiceAsync()
        {
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            GoogleApiClient googleApiClient = new GoogleApiClient.Builder(activity).AddApi(LocationServices.API).Build();

            googleApiClient.Connect();
            LocationRequest locationRequest = LocationRequest.Create().
                SetPriority(LocationRequest.PriorityHighAccuracy).
                SetInterval(10000).
                SetFastestInterval(5000);
            LocationSettingsRequest.Builder builder = new LocationSettingsRequest.Builder().
                AddLocationRequest(locationRequest).
                SetAlwaysShow(false);
            // ConfigureAwait(true) resumes on the captured context, so the resolution dialog below
            // is started from that context.
            var result = await LocationServices.SettingsApi.CheckLocationSettingsAsync(googleApiClient, builder.Build()).ConfigureAwait(true);
            // Only the resolvable case shows the system dialog. Settings that are already met or
            // cannot be resolved return without any action, and the method does not wait for the
            // user's choice.
            if (result.Status.StatusCode == LocationSettingsStatusCodes.ResolutionRequired)
            {
                result.Status.StartResolutionForResult(activity, 0);
            }
        }

        public void StopDroidLocationForegroundService()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(DroidLocationForegroundService));
            intent.SetAction(DroidLocationForegroundService.RequestServiceStop);
            // Stopping works by sending the service an intent with its RequestServiceStop action,
            // delivered through StartForegroundService.
            Android.App.Application.Context.StartForegroundService(intent);
        }
        public void ShutDownApplication()
        {
            Logger.Debug($"{nameof(ShutDownApplication)} was called: Application will be forced to shutdown intentionally.");
            var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            // Ends the process at once; no code after this runs.
            currentProcess.Kill();
        }
    }
}
