using System;

namespace CyveZo.App.Accessory.Device
{
    /// <summary>
    /// The accessories' Bluetooth service and its characteristics.
    /// </summary>
    public static class AccessoryGatt
    {
        public static readonly Guid Service = new Guid("7d74f4bd-c74a-4431-862c-cce884371592");

        /// <summary>The settings bytes (<see cref="AccessorySettingsConfiguration"/>): read and write.</summary>
        public static readonly Guid Settings = new Guid("7d74f4bd-c74a-4431-862c-cce884371593");

        /// <summary>Firmware version: major, minor, build (2 bytes, little endian).</summary>
        public static readonly Guid FirmwareVersion = new Guid("7d74f4bd-c74a-4431-862c-cce884371594");

        /// <summary>Devices bonded to the accessory: count, then per device a 6-byte address, a name length and the UTF-8 name.</summary>
        public static readonly Guid BondingList = new Guid("7d74f4bd-c74a-4431-862c-cce884371595");

        /// <summary>Automatic streaming: one byte, 0 or 1.</summary>
        public static readonly Guid AutomaticStreaming = new Guid("7d74f4bd-c74a-4431-862c-cce884371596");

        public static readonly Guid ControlPoint = new Guid("7d74f4bd-c74a-4431-862c-cce884371597");
        public static readonly Guid Status = new Guid("7d74f4bd-c74a-4431-862c-cce884371598");
        public static readonly Guid FwuStatus = new Guid("7d74f4bd-c74a-4431-862c-cce884371599");
        public static readonly Guid FwuCertificate = new Guid("7d74f4bd-c74a-4431-862c-cce88437159a");
        public static readonly Guid FwuImageData = new Guid("7d74f4bd-c74a-4431-862c-cce88437159b");
        public static readonly Guid FwuPsm = new Guid("7d74f4bd-c74a-4431-862c-cce88437159c");

        /// <summary>Control point command that installs the transferred firmware image.</summary>
        public const byte ApplyFirmwareCommand = 0x01;

        /// <summary>Control point command that abandons a firmware transfer.</summary>
        public const byte AbortFirmwareCommand = 0x02;
    }
}
