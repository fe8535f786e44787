using System;
using System.Text;

namespace CyveZo.App.Accessory.Settings
{
    /// <summary>
    /// Text fields of an accessory's settings bytes: UTF-8, cut to the field, padded with zero
    /// bytes.
    /// </summary>
    public static class AccessorySettingText
    {
        public static void Write(byte[] bytes, int start, int length, string value)
        {
            var encoded = Encoding.UTF8.GetBytes(value ?? string.Empty);
            Array.Clear(bytes, start, length);
            Array.Copy(encoded, 0, bytes, start, Math.Min(length, encoded.Length));
        }

        public static string Read(byte[] bytes, int start, int length)
        {
            var end = Array.IndexOf(bytes, (byte)0, start, length);
            var count = (end < 0 ? start + length : end) - start;
            return Encoding.UTF8.GetString(bytes, start, count);
        }
    }
}
