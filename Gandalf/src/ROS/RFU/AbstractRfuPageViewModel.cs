/*
 * Base class for firmware-update page view models. On construction it sets the page title and
 * records a page-sheet navigation event. It also provides flow cancellation and the close and
 * cancel toolbar buttons. When flow state exists, CancelFlow closes the launcher view model and
 * then releases that state. The close button reads the launcher parent before cancelling, because
 * cancelling clears StateData.
 */
using System;
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Common;
using CyveZo.App.Model;
using CyveZo.App.Model.FirmwareUpdate;
using CyveZo.App.Model.FirmwareUpdate.Contract;
using CyveZo.App.Model.FirmwareUpdate.Contract.Tracking;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ROS.RFU
{
    public abstract class AbstractRfuPageViewModel : ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>
    {
        public AbstractRfuPageViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            Title = CreateTitle(new StringsIds("MyCyvezoAssistMenuTitleFirmwareUpdates"));
            Tracker.NavigationEvent().NavigatedTo(ViewType.PageSheet);
        }
        
        protected override async void CancelFlow()
        {
            if (StateData != null)
            {
                Tracker.RFUEvent().FirmwareUpdateInstalled(LeaveView(), "Leave", "NoFail");
                NavigationWillOccur();
                await NavigationService.Close(StateData.Launcher);
                // clean up
                StateDataManager = null;
                StateData.HandleFlowClosed();
                StateData.Dispose();
                StateData = null;
            }
            else
            {
                // With no state there is no LeaveView to call, so the leave event names the
                // initialize page as a fixed string.
                Tracker.RFUEvent().FirmwareUpdateInstalled("RFUInitializePage", "Leave", "NoFail");
            }
            // The base cancellation runs in both branches, after any cleanup here.
            base.CancelFlow();
        }
        
        /// <summary>
        /// Closes the given page, not this one, and leaves the flow state untouched.
        /// </summary>
        public ToolbarButtonViewModel CreateCloseRecoveryButton(AbstractRfuPageViewModel vmToClose)
        {
            var cmd = new SimplePageButtonCommand(async (vm) => await NavigationService.Close(vmToClose), (vm) => true);
            var label = CreateBoldButtonLabel(new StringsIds("RemoteOptimizationRFXInstallationLabelCloseAfterInstall"));
            return CreateButton(cmd, label, null, ToolbarButtonType.Standard, Alignment.Center);
        }

        public ToolbarButtonViewModel CreateCloseButton()
        {
            var cmd = new SimplePageButtonCommand(async (vm) =>
            {
                // Read before CancelFlow, which sets StateData to null. CancelFlow is async void
                // and not awaited, so closing the parent can begin while the launcher close is
                // still pending.
                var launcher = this.StateData?.LauncherParent;
                CancelFlow();
                if (launcher != null)
                {
                    await NavigationService.Close(launcher);
                }
            }, (vm) => true);
            var label = CreateBoldButtonLabel(new StringsIds("RemoteOptimizationRFXInstallationLabelCloseAfterInstall"));
            return CreateButton(cmd, label, null, ToolbarButtonType.Standard, Alignment.Center);
        }

        public ToolbarButtonViewModel CreateCancelButton()
        {
            return CreateCancelButton(Alignment.Right);
        }
    }
}
