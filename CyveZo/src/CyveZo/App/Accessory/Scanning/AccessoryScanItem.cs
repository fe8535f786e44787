/*
 * Pairs a scanned Bluetooth device with its latest accessory advertisement and signal strength.
 * The name prefers the advertised local name over the device's own name.
 */
using System;
using CyveZo.App.BLE;

namespace CyveZo.App.Accessory.Scanning
{
    /// <summary>
    /// An accessory found by a scan.
    /// </summary>
    public class AccessoryScanItem
    {
        public IBLEDevice Device { get; set; }

        public AccessoryAdvertisementPackage AdvertisementPackage { get; set; }

        public int Rssi { get; set; }

        public Guid Uuid => Device?.UUID ?? Guid.Empty;

        public string Name => AdvertisementPackage?.LocalName ?? Device?.Name;
    }
}
