/*
 * Turns the settings bytes into AccessorySettings and writes single fields into them. Each write
 * clears its whole field first, so shorter values leave zeros behind. The layout comes from
 * AccessorySettingsConfiguration, and AccessoryDevice applies these calls to copies of its cache
 * before writing them to the accessory.
 */
using System;
using CyveZo.App.Accessory.DataModels;
using CyveZo.App.Accessory.Settings;

namespace CyveZo.App.Accessory.Device
{
    /// <summary>
    /// Reads and writes the fields of an accessory's settings bytes
    /// (<see cref="AccessorySettingsConfiguration"/>). Numbers are little endian, texts UTF-8
    /// padded with zero bytes.
    /// </summary>
    public static class AccessoryDeviceHelper
    {
        public static AccessorySettings GetAccessorySettings(byte[] settingsBytes)
        {
            // Null or short bytes give a default object rather than an exception.
            if (settingsBytes == null || settingsBytes.Length < AccessorySettingsConfiguration.SettingsLength)
            {
                return new AccessorySettings();
            }

            // Volume is read as signed, so 0xFF gives -1; the delay is two bytes in BitConverter
            // order, F4 01 giving 500 on a little-endian platform.
            return new AccessorySettings
            {
                StereoEnabled = settingsBytes[AccessorySettingsConfiguration.StreamModeReadStart] != 0,
                EncryptionEnabled = settingsBytes[AccessorySettingsConfiguration.BigEncryptionEnabledReadStart] != 0,
                Volume = (sbyte)settingsBytes[AccessorySettingsConfiguration.VolumeReadStart],
                SoundDelay = BitConverter.ToUInt16(settingsBytes, AccessorySettingsConfiguration.DelayReadStart),
                DeviceName = AccessorySettingText.Read(settingsBytes, AccessorySettingsConfiguration.DeviceNameReadStart, AccessorySettingsConfiguration.DeviceNameReadLength),
                BroadcastCode = AccessorySettingText.Read(settingsBytes, AccessorySettingsConfiguration.BroadcastCodeReadStart, AccessorySettingsConfiguration.BroadcastCodeReadLength),
            };
        }

        public static void UpdateByteArray(byte[] bytes, int start, int length, bool value)
        {
            // True is stored as 1, false as 0; reading counts any non-zero byte as true.
            Write(bytes, start, length, new[] { value ? (byte)1 : (byte)0 });
        }

        public static void UpdateByteArray(byte[] bytes, int start, int length, sbyte value)
        {
            // unchecked keeps the two's-complement bit pattern: -1 becomes 0xFF.
            Write(bytes, start, length, new[] { unchecked((byte)value) });
        }

        public static void UpdateByteArray(byte[] bytes, int start, int length, ushort value)
        {
            Write(bytes, start, length, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Writes the text, cut to the field's length, and clears the rest of the field.
        /// </summary>
        public static void UpdateByteArray(byte[] bytes, int start, int length, string value)
        {
            AccessorySettingText.Write(bytes, start, length, value);
        }

        private static void Write(byte[] bytes, int start, int length, byte[] value)
        {
            // Clearing first and copying at most the field's length means a longer value is cut
            // and a shorter one is padded with zeros; a field reaching past the array end throws
            // from Array.Clear.
            Array.Clear(bytes, start, length);
            Array.Copy(value, 0, bytes, start, Math.Min(length, value.Length));
        }
    }
}
