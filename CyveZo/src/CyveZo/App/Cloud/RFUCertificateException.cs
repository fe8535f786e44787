using System;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Thrown when a remote firmware update package fails its certificate check; names the update
    /// that was rejected.
    /// </summary>
    public class RFUCertificateException : Exception
    {
        public RFUCertificateException(string rfuId, RemotePackageDataTypeRFU rfuType, string message = null)
            : base(message ?? $"The certificate of remote firmware update {rfuId} was rejected.")
        {
            RfuId = rfuId;
            RfuType = rfuType;
        }

        public string RfuId { get; }

        public RemotePackageDataTypeRFU RfuType { get; }
    }
}
