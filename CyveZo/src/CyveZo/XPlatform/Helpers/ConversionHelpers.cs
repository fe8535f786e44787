using System;

namespace CyveZo.XPlatform.Helpers
{
    public static class ConversionHelpers
    {
        /// <summary>
        /// The bytes as Base64 text; null for null.
        /// </summary>
        public static string GetBase64StringFromBytes(this byte[] bytes)
        {
            return bytes == null ? null : Convert.ToBase64String(bytes);
        }
    }
}
