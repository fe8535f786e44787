/*
 * Maps each RFU status to a StringsIds holding a fixed RemoteOptimizationRFUStatus resource key;
 * nine cases are listed and any other value throws IndexOutOfRangeException.
 */
using System;
using Gandalf.Classes;
using CyveZo.App.Cloud;

namespace Gandalf
{
    public static class RFUStatusExtensions
    {
        public static StringsIds ToLocalizedString(this RFUStatus status)
        {
            // Cases are listed alphabetically by member name, so their order carries no meaning;
            // each returns its own key with no fall-through.
            switch (status)
            {
                case RFUStatus.AcceptedByApp:
                    return new StringsIds("RemoteOptimizationRFUStatusAcceptedbyApp");
                case RFUStatus.ApprovedToDownload: 
                    return new StringsIds("RemoteOptimizationRFUStatusApprovedToDownload");
                case RFUStatus.DeletedByAdmin: 
                    return new StringsIds("RemoteOptimizationRFUStatusDeletedByAdmin");
                case RFUStatus.DowloadedByApp:
                    return new StringsIds("RemoteOptimizationRFUStatusDownloadedByApp");
                case RFUStatus.Failed: 
                    return new StringsIds("RemoteOptimizationRFUStatusFailed");
                case RFUStatus.NotifiedToApp: 
                    return new StringsIds("RemoteOptimizationRFUStatusNotifiedToApp");
                case RFUStatus.RejectedByApp:
                    return new StringsIds("RemoteOptimizationRFUStatusRejectedByApp");
                case RFUStatus.Undefined:
                    return new StringsIds("RemoteOptimizationRFUStatusUndefined");
                case RFUStatus.UploadedToCloud:
                    return new StringsIds("RemoteOptimizationRFUStatusUploadedToCloud");
                    
                default: 
                    // Same exception type as the RFT mapping, not the ArgumentOutOfRangeException
                    // of the RSR mapping.
                    throw new IndexOutOfRangeException(); 
            }
        }
    }
}
