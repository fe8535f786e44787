/*
 * Queries Android's hearing-aid Bluetooth profile, either to list connected hearing aids as Guids
 * or to check whether the profile is supported. Both paths get the adapter from the system
 * Bluetooth service and then request a profile proxy. The proxy's listener,
 * DeviceLookupCompletion, completes an optional TaskCompletionSource with the proxy's connected
 * devices and then closes the proxy. GetBondedHearingAidsAsync waits on that source with a
 * 3-second cancellation and converts the devices through BLEDroidDeviceAddressConverter.
 * IsOsSupportedHearingAids passes no source and uses only whether the proxy request was accepted.
 */
using Android.Bluetooth;
using Android.Content;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyveZo.App.BLE.Droid
{
    public class BLEProfileProxyHelper
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<BLEProfileProxyHelper>();

        /// <summary>
        /// Get all bonded hearing aids from Android OS bluetooth.
        /// </summary>
        public static async Task<IEnumerable<Guid>> GetBondedHearingAidsAsync(Context context)
        {
            // Milliseconds, so 3000 is 3 seconds.
            const int CancellationTimeout = 3000;

            var bluetoothAdapter = GetBluetoothAdapter(context);
            if (bluetoothAdapter == null)
            {
                return new List<Guid>();
            }

            var devicesCompletion = new TaskCompletionSource<IList<BluetoothDevice>>();
            var cancellationTokenSource = new CancellationTokenSource(CancellationTimeout);
            // If the listener has not connected within the timeout, the task is canceled. The
            // await then throws TaskCanceledException, which is caught below.
            cancellationTokenSource.Token.Register(() => { devicesCompletion.TrySetCanceled(); });
            RequestHearingAidProfileProxy(bluetoothAdapter, context, devicesCompletion);

            try
            {
                var devicesList = await devicesCompletion.Task;
                // Returns null rather than an empty list when the proxy or its device list is
                // null. Select is lazy, so each device is converted only when the caller
                // enumerates the result.
                return devicesList?.Select(BLEDroidDeviceAddressConverter.DeviceToUuid);
            }
            catch (TaskCanceledException)
            {
                logger.Trace($"Timeout for requesting bonded hearing aids from Android OS");
            }

            // Reached only after a timeout.
            return new List<Guid>();
        }

        /// <summary>
        /// Check with OS whether hearing aids profile are available through bluetooth API.
        /// </summary>
        public static bool IsOsSupportedHearingAids(Context context)
        {
            var bluetoothAdapter = GetBluetoothAdapter(context);
            // Short-circuiting means a proxy is requested only when an adapter exists and the SDK
            // is above P (API 28). That request opens a real proxy connection, which the listener
            // closes once it connects.
            return bluetoothAdapter != null && Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.P
                                            && RequestHearingAidProfileProxy(bluetoothAdapter, context, null);
        }

        private static bool RequestHearingAidProfileProxy(
            BluetoothAdapter bluetoothAdapter,
            Context context,
            TaskCompletionSource<IList<BluetoothDevice>> taskCompletionSource)
        {
            return bluetoothAdapter.GetProfileProxy(
                context,
                new DeviceLookupCompletion(context, taskCompletionSource),
                ProfileType.HearingAid);
        }

        private class DeviceLookupCompletion : Java.Lang.Object, IBluetoothProfileServiceListener
        {
            private readonly Context _context;
            private readonly TaskCompletionSource<IList<BluetoothDevice>> _taskCompletionSource;

            public DeviceLookupCompletion(
                Context context,
                TaskCompletionSource<IList<BluetoothDevice>> taskCompletionSource)
            {
                _context = context;
                _taskCompletionSource = taskCompletionSource;
            }

            public void OnServiceConnected(ProfileType profile, IBluetoothProfile proxy)
            {
                // The null-conditional lets the support check run without a source. TrySetResult
                // does nothing if the timeout has already canceled the task.
                _taskCompletionSource?.TrySetResult(proxy?.ConnectedDevices);
                // Releases the proxy once its devices have been read.
                GetBluetoothAdapter(_context)?.CloseProfileProxy(profile, proxy);
            }

            public void OnServiceDisconnected(ProfileType profile)
            {
            }
        }

        private static BluetoothAdapter GetBluetoothAdapter(Context context)
        {
            var manager = (BluetoothManager)context.GetSystemService(Context.BluetoothService);
            return manager?.Adapter;
        }
    }
}
