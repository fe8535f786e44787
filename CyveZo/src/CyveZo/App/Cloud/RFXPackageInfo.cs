using System;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// A fitting package of a remote fine tuning (or its rollback), for one hearing instrument.
    /// </summary>
    public class RFXPackageInfo
    {
        /// <summary>
        /// The instrument the package is for (its cloud id).
        /// </summary>
        public string HIID { get; set; }

        public RfxPackageInfoType DataType { get; set; }

        public DateTimeOffset CreationTime { get; set; }

        public byte[] AuthenticationData { get; set; }

        public byte[] PayloadData { get; set; }
    }
}
