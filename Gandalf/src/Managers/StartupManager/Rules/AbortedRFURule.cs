/*
 * Startup rule that resumes a firmware update flow found in the RFU cache when no installation
 * state machine is running. It navigates to the resume page and holds the startup sequence until
 * the firmware update manager reports completion.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.ROS.Common;
using Gandalf.ROS.RFU;
using Gandalf.ROS.RFU.States;
using MvvmCross.Navigation;
using CyveZo.App.Model.FirmwareUpdate;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class AbortedRFURule : RuleAsync
    {      
        /// <summary>
        /// Set by IsMatchAsync and read by ExecuteAsync, so ExecuteAsync relies on a prior match
        /// that found a flow.
        /// </summary>
        private RfuFlow _rfuFlow;

        private readonly IMvxNavigationService _navigationService;
        private readonly IFirmwareUpdateManager _firmwareUpdateManager;

        public AbortedRFURule(IMvxNavigationService navigationService, IFirmwareUpdateManager firmwareUpdateManager)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _firmwareUpdateManager = firmwareUpdateManager ?? throw new ArgumentNullException(nameof(firmwareUpdateManager));
        }
 
        public override bool ShowInDemoMode => false;

        public override bool ShowInEntryFlow => false;


        public override Task<bool> IsMatchAsync()
        {
            _rfuFlow = ROSCacheHelper.RfuCache.StartedFlows.FirstOrDefault();

            return Task.FromResult(_rfuFlow != null && !InstallationStateMachine.HasRunningInstances);
        }

        public override async Task<bool> ExecuteAsync()
        {
            // Start must come before the navigation; Complete does nothing without a pending task,
            // so a completion raised before Start would leave Wait hanging.
            Start();

            _firmwareUpdateManager.FirmwareUpdateCompleted += FirmwareUpdateCompleted;

            // Recovery begins at the package that was current when the flow stopped, e.g. package
            // index 2 of 5 resumes at 2.
            _rfuFlow.RecoveryStartIndex = _rfuFlow.CurrentPackageIndex;

            await _navigationService.Navigate<RfuResumeViewModel, PageViewModelInitArguments>(new PageViewModelInitArguments { FlowId = _rfuFlow.Id });

            return await Wait();
        }

        /// <summary>
        /// Unsubscribes first so the handler runs once, then resolves Wait with true.
        /// </summary>
        private void FirmwareUpdateCompleted(object sender, EventArgs e)
        {
            _firmwareUpdateManager.FirmwareUpdateCompleted -= FirmwareUpdateCompleted;

            Complete();
        }  
    }
}
