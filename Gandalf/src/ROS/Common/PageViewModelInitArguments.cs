/*
 * Bundles the values one page hands the next when navigating: a flow id, the RFX id, item type and
 * install action, further ids, BtAddress, a start-origin flag and a comparison value.
 */
using System;
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using CyveZo.App.BLE;
using CyveZo.XPlatform.CloudCommonData;

namespace Gandalf.ROS.Common;

public class PageViewModelInitArguments
{
    public Guid FlowId { get; set; }

    public string RfxId { get; set; }

    public HIUpdateItemType ItemType { get; set; }

    public PageViewModelAction InstallAction { get; set; }

    public string RsrId { get; set; }

    public string HiId { get; set; }

    public string BtAddress { get; set; }

    public bool StartedFromFPR { get; set; }

    public FittingComparisonValue ComparisonValue { get; set; }
}
