using System.Threading;
using System.Threading.Tasks;

namespace CyveZo.App.Accessory.Scanning
{
    public static class AccessoryPairingScanExtensions
    {
        /// <summary>
        /// Scans for accessories to pair until the cancellation is requested, starting with an
        /// empty list. Forcing the scan over a running streaming-control scan stops any scan of
        /// this manager first.
        /// </summary>
        public static Task StartScanning(this IAccessoryScanManager scanManager, CancellationTokenSource scanCancellationTokenSource, bool forceScanningOverSCA)
        {
            if (forceScanningOverSCA && scanManager.IsScanning)
            {
                scanManager.StopScanning();
            }

            return scanManager.StartScanning(scanCancellationTokenSource, cleanUp: true);
        }
    }
}
