using System.Threading.Tasks;
using CyveZo.App.Accessory.Scanning;

namespace CyveZo.App.Accessory.Extensions
{
    public static class AccessoryScanManagerExtensions
    {
        /// <summary>
        /// Starts a scan with no time limit. A spin-up scan keeps the accessories already found,
        /// so they stay listed while the scan starts again.
        /// </summary>
        public static Task StartScanning(this IAccessoryScanManager scanManager, bool spinUpScan)
        {
            return scanManager.StartScanning(null, cleanUp: !spinUpScan);
        }
    }
}
