/*
 * Maps each remote-optimization RFT status to a StringsIds built from a fixed resource key, one
 * case per status; a value outside the listed cases throws IndexOutOfRangeException.
 */
using System;
using Gandalf.Classes;
using CyveZo.App.Cloud;

namespace Gandalf
{
    public static class RFTStatusExtensions

    {
        /// <summary>
        /// We explicitly have this list so that we do not need to export all resources as this is only for showing the technical 
        /// message to the enduser.
        /// </summary>
        public static StringsIds ToLocalizedString(this RFTStatus status)
        {
            switch (status)
            {
                case RFTStatus.Undefined:
                    // Each key uses the single-argument StringsIds constructor, unlike the
                    // roll-back text in RFXInfoExtensions, which also passes a literal string.
                    return new StringsIds("RemoteOptimizationRFTStatusUndefined"); 
                case RFTStatus.AcceptedAndAppliedByApp:
                    return new StringsIds("RemoteOptimizationRFTStatusAcceptedAndAppliedByApp");
                case RFTStatus.DeleteByDispenser:
                    return new StringsIds("RemoteOptimizationRFTStatusDeletedByDispenser");
                case RFTStatus.DowloadedByApp:
                    return new StringsIds("RemoteOptimizationRFTStatusDownloadedByApp");
                case RFTStatus.Failed: 
                    return new StringsIds("RemoteOptimizationRFTStatusFailed"); 
                case RFTStatus.RejectedByApp: 
                    return new StringsIds("RemoteOptimizationRFTStatusRejectedByApp");
                case RFTStatus.SavedInCloud: 
                    return new StringsIds("RemoteOptimizationRFTStatusSavedInCloud"); 
                case RFTStatus.SentToApp: 
                    return new StringsIds("RemoteOptimizationRFTStatusSentToApp");
                default:
                    // IndexOutOfRangeException, as in the RFU and ear-side mappings, whereas the
                    // RSR status mapping throws ArgumentOutOfRangeException, so callers catching
                    // by type must allow for both.
                    throw new IndexOutOfRangeException(); 
            }
        }
    }
}
