/*
 * Receives Android BLE scan results and passes each advertisement to a BLEDroidManager's OnLeScan,
 * along with its device, RSSI, raw record bytes, advertise flags and two flags read from the
 * result's text form. A single result is wrapped in a one-item list and sent through the batch
 * path, so both kinds of delivery share one route. The manager comes only from the managed
 * constructor; the JNI constructor leaves the field unset.
 */
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Java.Util;
using System;
using System.Collections.Generic;
using Android.Runtime;
using System.Text.RegularExpressions;

namespace CyveZo.App.BLE.Droid
{
    /// <summary>
    /// ScanCallback
    /// </summary>
    internal class BLEDroidScanCallback : ScanCallback
    {
        BLEDroidManager _callback;

        public BLEDroidScanCallback(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Callback when batch results are delivered.
        /// </summary>
        public override void OnBatchScanResults(IList<ScanResult> results)
        {
            foreach (var item in results)
            {
                var result = IsLegacyScanResult(item);
                _callback.OnLeScan(item.Device, item.Rssi, item.ScanRecord.GetBytes(), item.ScanRecord.AdvertiseFlags, result.Item1, result.Item2);
            }
        }

        /// <summary>
        /// Matches "eventType=&lt;digits&gt;," in ScanResult.ToString(): bit 0x10 sets the first
        /// flag and bit 0x01 the second. For example, eventType=17 (0x11) gives (true, true) and
        /// eventType=1 gives (false, true). With no match, both flags are true.
        /// </summary>
        private (bool, bool) IsLegacyScanResult(ScanResult result)
        {
            var match = LegacyScanResultExtractor.Match(result.ToString());
            if (match.Success)
            {
                var bits = Int32.Parse(match.Groups[1].Value);
                return ((bits & 0x0010) != 0, (bits & 0x0001) != 0);
            }

            return (true, true);
        }

        static readonly Regex LegacyScanResultExtractor = new Regex(@"eventType=(\d+),");

        /// <summary>
        /// Callback when scan could not be started.
        /// </summary>
        public override void OnScanFailed(ScanFailure errorCode)
        {
        }

        /// <summary>
        /// Callback when a BLE advertisement has been found.
        /// </summary>
        public override void OnScanResult(ScanCallbackType callbackType, Android.Bluetooth.LE.ScanResult result)
        {
            // Wraps the single result so it follows the same forwarding path as a batch.
            OnBatchScanResults(new List<Android.Bluetooth.LE.ScanResult>() { result });
        }

        public BLEDroidScanCallback(BLEDroidManager callback)
        {
            _callback = callback;
        }
    }
}
