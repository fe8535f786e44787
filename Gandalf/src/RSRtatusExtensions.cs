/*
 * Maps the four RSR statuses to StringsIds with a RemoteOptimizationRSRStatus resource key; unlike
 * the RFT and RFU mappings, an unlisted value throws ArgumentOutOfRangeException.
 */
using System;
using Gandalf.Classes;
using CyveZo.App.Cloud;
namespace Gandalf
{
    public static class RSRtatusExtensions
    {
        /*
         0: Undefined
1: Closed
2: Failed
3: Sent
         */
        public static StringsIds ToLocalizedString(this RSRStatus status)
        {
            switch (status)
            {
                case RSRStatus.Undefined:
                    return new StringsIds("RemoteOptimizationRSRStatusUndefined");
                case RSRStatus.Closed:
                    return new StringsIds("RemoteOptimizationRSRStatusClosed");
                case RSRStatus.Failed:
                    return new StringsIds("RemoteOptimizationRSRStatusFailed");
                // Sent is also the status RsrFlowExtensions gives every flow that has not failed.
                case RSRStatus.Sent:
                    return new StringsIds("RemoteOptimizationRSRStatusSent");
                default:
                    throw new ArgumentOutOfRangeException(); 
            }
        }
    }
}
