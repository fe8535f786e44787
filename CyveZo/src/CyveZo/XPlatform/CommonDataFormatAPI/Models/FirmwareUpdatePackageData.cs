using System;

namespace CyveZo.XPlatform.CommonDataFormatAPI.Models
{
    /// <summary>
    /// A firmware update package: the firmware image and the certificate it is signed with.
    /// </summary>
    public class FirmwareUpdatePackageData
    {
        public string PackageVersion { get; set; }

        /// <summary>
        /// The package certificate, base64 encoded.
        /// </summary>
        public string Certificate { get; set; }

        public FirmwareUpdateData FirmwareData { get; set; }

        /// <summary>
        /// True when the package carries a certificate that decodes.
        /// </summary>
        public bool IsPackageCertificateValid()
        {
            return IsBase64(Certificate);
        }

        /// <summary>
        /// True when the package carries a firmware image that decodes and a firmware version
        /// that parses.
        /// </summary>
        public bool IsRFUPackageDataValid()
        {
            return FirmwareData != null
                && IsBase64(FirmwareData.Data)
                && Version.TryParse(FirmwareData.FirmwareVersion, out _);
        }

        private static bool IsBase64(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            Span<byte> buffer = new byte[value.Length];
            return Convert.TryFromBase64String(value, buffer, out _);
        }
    }
}
