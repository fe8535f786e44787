using System.Collections.Generic;

namespace CyveZo.XPlatform.CommonDataFormatAPI.Models
{
    /// <summary>
    /// A remote firmware update package as the cloud delivers it: a list of entries.
    /// </summary>
    public class RemoteFirmwareUpdatePackage
    {
        public List<RemoteFirmwareUpdatePackageData> PackageContents { get; private set; } = new List<RemoteFirmwareUpdatePackageData>();

        /// <summary>
        /// Reads the entries from the package data; empty package data gives no entries.
        /// </summary>
        public void DeSerializeData(string packageData)
        {
            PackageContents = Serializer.Deserialize<List<RemoteFirmwareUpdatePackageData>>(packageData) ?? new List<RemoteFirmwareUpdatePackageData>();
        }

        public string SerializeData()
        {
            return Serializer.Serialize(PackageContents);
        }
    }
}
