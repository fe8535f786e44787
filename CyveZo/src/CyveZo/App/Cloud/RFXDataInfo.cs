using System;
using System.Collections.Generic;
using System.Linq;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// The details of a remote update: the hearing care professional's message, its status and
    /// the fitting packages for each instrument.
    /// </summary>
    public class RFXDataInfo
    {
        public string ID { get; set; }

        public string DispenserMsg { get; set; }

        public RSRStatus Status { get; set; }

        public List<RFXPackageInfo> Packages { get; set; } = new List<RFXPackageInfo>();

        /// <summary>
        /// The newest new fitting for the instrument, or null.
        /// </summary>
        public RFXPackageInfo GetLatestPackageForHi(byte[] hiid) => Latest(hiid, RfxPackageInfoType.NewFitting);

        /// <summary>
        /// The newest fitting the hearing care professional made in the store, or null.
        /// </summary>
        public RFXPackageInfo GetLatestDispenserPackageForHi(byte[] hiid) => Latest(hiid, RfxPackageInfoType.RFTDispenser);

        /// <summary>
        /// The newest fitting that undoes the remote fine tuning, or null.
        /// </summary>
        public RFXPackageInfo GetLatestRollBackPackageForHi(byte[] hiid) => Latest(hiid, RfxPackageInfoType.RFTRestore);

        private RFXPackageInfo Latest(byte[] hiid, RfxPackageInfoType type)
        {
            var id = hiid == null ? string.Empty : Convert.ToBase64String(hiid);
            return Packages?.Where(p => p.HIID == id && p.DataType == type).OrderBy(p => p.CreationTime).LastOrDefault();
        }
    }
}
