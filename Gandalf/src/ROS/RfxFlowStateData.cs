using System;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using Newtonsoft.Json;

namespace Gandalf.ROS
{
    public class RfxFlowStateData : PageViewModelNavigationStateBase
    {
        /// <summary>
        /// Only members marked JsonProperty are explicitly opted into serialization here. Action,
        /// Wizard and InstallData rely on the serializer's defaults.
        /// </summary>
        [JsonProperty]
        public string RfxId { get; set; } = default!;
        [JsonProperty]
        public HIUpdateItemType ItemType { get; set; }
        public PageViewModelAction Action { get; set; }
        /// <summary>
        /// Set by pages to add navigation flow back buttons for ROSDetails from the wizard items
        /// </summary>
        public WizardStatusViewModel Wizard { get; internal set; } = default!;

        public RftInstallationData? InstallData { get; set; }
    }
}
