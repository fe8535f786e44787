using System.Collections.Generic;
using CyveZo.App.Cloud;

namespace Gandalf.ROS.Common;

public partial class HIUpdateItemViewModel
{
    /// <summary>
    /// An empty item; the cache reads stored items back through it and sets their properties.
    /// An update in a final state (applied or accepted, rejected, deleted, failed) counts as closed.
    /// </summary>
    public HIUpdateItemViewModel()
    {
        closedRftStatusList = new List<RFTStatus> { RFTStatus.AcceptedAndAppliedByApp, RFTStatus.RejectedByApp, RFTStatus.DeleteByDispenser, RFTStatus.Failed };
        closedRfuStatusList = new List<RFUStatus> { RFUStatus.AcceptedByApp, RFUStatus.Accepted, RFUStatus.RejectedByApp, RFUStatus.RejectedCertificateError, RFUStatus.Failed, RFUStatus.PostInstallationFailed, RFUStatus.DeletedByAdmin };
    }
}
