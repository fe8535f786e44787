namespace CyveZo.XPlatform.CommonDataFormatAPI.Models
{
    /// <summary>
    /// The firmware image of a firmware update package and the version it installs.
    /// </summary>
    public class FirmwareUpdateData
    {
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// The firmware image, base64 encoded.
        /// </summary>
        public string Data { get; set; }
    }
}
