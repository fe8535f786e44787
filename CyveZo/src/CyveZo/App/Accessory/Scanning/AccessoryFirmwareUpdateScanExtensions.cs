using System.Threading;
using System.Threading.Tasks;

namespace CyveZo.App.Accessory.Scanning
{
    public static class AccessoryFirmwareUpdateScanExtensions
    {
        /// <summary>
        /// Scans for an accessory coming back after a firmware update, until the cancellation is
        /// requested. With pairing confirmation, only accessories that accept a bond are kept.
        /// </summary>
        public static async Task StartScanning(this IAccessoryScanManager scanManager, CancellationTokenSource scanCancellationTokenSource, bool withPairingConfirmation)
        {
            void RemoveUnbondable(object sender, ScanningDeviceEventArgs e)
            {
                if (e.AccessoryScanItem.AdvertisementPackage?.IsBondable == false)
                {
                    scanManager.FoundDevices.Remove(e.AccessoryScanItem);
                }
            }

            if (withPairingConfirmation)
            {
                scanManager.OnDeviceFound += RemoveUnbondable;
            }

            try
            {
                await scanManager.StartScanning(scanCancellationTokenSource, cleanUp: true);
            }
            finally
            {
                scanManager.OnDeviceFound -= RemoveUnbondable;
            }
        }
    }
}
