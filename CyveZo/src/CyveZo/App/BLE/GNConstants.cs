using System;

namespace CyveZo.App.BLE
{
    public static class GNConstants
    {
        /// <summary>
        /// The Client Characteristic Configuration descriptor, which turns notifications on and off.
        /// </summary>
        public static readonly Guid CCDescriptor = new Guid("00002902-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// The LE Audio hearing access service, which instruments paired with the phone's own
        /// hearing device settings expose.
        /// </summary>
        public static readonly Guid LeaService = new Guid("00001854-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// How long bonding may take before it is given up.
        /// </summary>
        public static readonly TimeSpan BondingTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The first three bytes (organizationally unique identifier) of the instruments' Bluetooth
        /// addresses, as text.
        /// </summary>
        public const string GNBluetoothMacOUI = "02:00:00";
    }
}
