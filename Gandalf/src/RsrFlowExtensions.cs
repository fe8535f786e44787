/*
 * Builds an RsrViewModel from an RSR flow using its title, the current time, a fixed illustration
 * name and a status of Failed when the flow failed, otherwise Sent.
 */
using System;
using Gandalf.ROS;
using CyveZo.App.Cloud;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;

namespace Gandalf
{
    public static class RsrFlowExtensions
    {
        public static RsrViewModel ToRsrViewModel(this RsrFlow flow)
        {
            var img = "ros_entry_illustration_2_s";

            var showResultsButton = new ButtonViewModel {Click = flow.CreateShowSummaryCommand()};

            // DateTimeOffset.Now stamps the moment of conversion, not a time held by the flow.
            var model = new RsrViewModel(flow.Title, 
                                         DateTimeOffset.Now, 
                                         flow.FlowState == RsrFlowState.Failed ? RSRStatus.Failed : RSRStatus.Sent, 
                                         img, 
                                         null);
            return model;
        }
    }
}
