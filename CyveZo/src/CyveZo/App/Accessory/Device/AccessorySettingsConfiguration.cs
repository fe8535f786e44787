/*
 * Fixes the byte offsets and lengths of each settings field and the value ranges the setters clamp
 * or check against.
 */
namespace CyveZo.App.Accessory.Device
{
    /// <summary>
    /// The layout of an accessory's settings bytes and the ranges of its settings.
    /// </summary>
    public static class AccessorySettingsConfiguration
    {
        /// <summary>
        /// Fields follow one another without gaps: 0 stream mode, 1 encryption, 2 volume, 3 and 4
        /// delay, 5 to 36 name, 37 to 52 broadcast code.
        /// </summary>
        public const int StreamModeReadStart = 0;
        public const int StreamModeReadLength = 1;

        public const int BigEncryptionEnabledReadStart = 1;
        public const int BigEncryptionEnabledReadLength = 1;

        public const int VolumeReadStart = 2;
        public const int VolumeReadLength = 1;

        public const int DelayReadStart = 3;
        public const int DelayReadLength = 2;

        public const int DeviceNameReadStart = 5;
        public const int DeviceNameReadLength = 32;

        public const int BroadcastCodeReadStart = DeviceNameReadStart + DeviceNameReadLength;
        public const int BroadcastCodeReadLength = 16;

        /// <summary>
        /// 53 bytes; changing any length alters the size WriteSetting expects, so caches of another
        /// size are read afresh first.
        /// </summary>
        public const int SettingsLength = BroadcastCodeReadStart + BroadcastCodeReadLength;

        public const int DeviceNameMaxByteLength = DeviceNameReadLength;

        public const int BroadcastCodeMinByteLength = 4;
        public const int BroadcastCodeMaxByteLength = BroadcastCodeReadLength;

        public const int VolumeMinValue = 0;
        public const int VolumeMaxValue = 12;
        /// <summary>
        /// The increments are not applied by the setters in AccessoryDevice.
        /// </summary>
        public const int VolumeIncrement = 1;

        public const int DelayMinValue = 0;
        public const int DelayMaxValue = 500;
        public const int DelayIncrement = 10;
    }
}
