using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.XPlatform.CommonDataFormatAPI.Models
{
    /// <summary>
    /// One entry of a remote firmware update package: its kind and its content (a serialized
    /// <see cref="FirmwareUpdatePackageData"/>).
    /// </summary>
    public class RemoteFirmwareUpdatePackageData
    {
        public RemotePackageDataTypeRFU RfuType { get; set; }

        public string PayLoadContent { get; set; }
    }
}
