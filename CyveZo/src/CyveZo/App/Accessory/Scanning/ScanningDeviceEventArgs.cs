/*
 * Event data for a found or lost accessory, carrying the scan item it concerns.
 */
using System;

namespace CyveZo.App.Accessory.Scanning
{
    public class ScanningDeviceEventArgs : EventArgs
    {
        public ScanningDeviceEventArgs(AccessoryScanItem accessoryScanItem)
        {
            AccessoryScanItem = accessoryScanItem;
        }

        public AccessoryScanItem AccessoryScanItem { get; }
    }
}
