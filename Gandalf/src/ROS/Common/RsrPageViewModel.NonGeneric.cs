/*
 * Provides the non-generic base for remote service request pages, keyed on
 * PageViewModelInitArguments. The constructor sets the new service request title and a wizard
 * status built with MaxCnt. Cancelling removes a still-new flow from the state data manager,
 * closes its launcher, drops the state and then tracks the leave. DefaultDemoModeFlow adds the
 * demo elements, fetches the persistence manager when needed, and uses a stored user setting plus
 * ROS availability to decide which demo dialog, if any, appears.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using MvvmCross.Base;
using Persistence;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ROS.Common
{
    public abstract class RsrPageViewModel : ROSPageViewModel<PageViewModelInitArguments, RsrFlowManager, RsrFlow>
    {        
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RsrPageViewModel>();

        #region Constants

        /// <summary>
        /// User setting key whose stored integer controls the demo dialogs. A value of 1000 stops
        /// them from appearing, and -1 is written when the user closes the stay-or-exit dialog
        /// without ticking the box.
        /// </summary>
        private const string ShowDemoModeDialogSetting = "Gandalf.ROS.RSR.LaunchViewModel.ShowDemoModeDialogSetting";
        // Magic number used to indicate that we shouldn't show the checkbox "Don't show this dialog again"
        public const int DoNotShowDemoModeCheckbox = 1000;
        /// <summary>
        /// Passed to the wizard factory here; the generic RsrPageViewModel also uses it as its
        /// open-request limit.
        /// </summary>
        public const int MaxCnt = 5;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Filled on first use in DefaultDemoModeFlow and reused on later calls.
        /// </summary>
        private IPersistenceManager persistenceMgr;

        public RsrPageViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            Title = CreateTitle(new StringsIds("ROSNewRSRTitleNewServiceRequest"));
            WizardStatusViewModel = Gandalf.ViewModels.Common.Factories.WizardStatusViewModelFactory.Create(MaxCnt,"progress_1", true);
        }

        /// <summary>
        /// A flow still in the New state has its stored entry removed by Id before the launcher
        /// closes; flows in other states keep theirs.
        /// </summary>
        protected override async void CancelFlow()
        {
            if(StateData != null)
            {
                // delete from cache if its save state is Draft
                if (StateData.FlowState == RsrFlowState.New)
                {
                    StateDataManager.Remove(StateData.Id);
                }

                // The launcher is closed, not this page. The references are cleared only after the
                // close completes.
                await NavigationService.Close(StateData.Launcher);

                StateDataManager = null;
                StateData.Launcher = null;
                StateData = null;
            }
            else
            {
                base.CancelFlow();
            }

            // Runs on both branches, and on the state-data branch only after the close has been
            // awaited.
            if (!string.IsNullOrEmpty(LeaveView()))
            {
                Tracker.RSREvent().FittingRequestFinished("Leave", LeaveView());
            }
        }

        /// <summary>
        /// Called when the demo mode is active. 
        /// Adds the demo mode elements to the viewmodel and shows the demo mode dialog when needed.
        /// </summary>
        public void DefaultDemoModeFlow(Action addDemoModeElements)
        {
            // Elements are added before any setting is read, so demo content appears whichever
            // dialog follows.
            addDemoModeElements();

            if (this.persistenceMgr == null)
            {
                // Blocks on the singleton task the first time only.
                var t = Singleton.Get<IPersistenceManager>(); t.Wait(); this.persistenceMgr = t.Result;
            }
            int showDemoModeDialogSetting = this.persistenceMgr.GetUserSettingAsInt(ShowDemoModeDialogSetting);
            // Both test settings default to true, so ROS counts as available unless a setting says
            // otherwise.
            var ci = CyveZo.App.Cloud.CloudAvailabilityInfo.Get(this.persistenceMgr.GetUserSettingAsBool("testSettings.cloud.isRfuAvailable", true), this.persistenceMgr.GetUserSettingAsBool("testSettings.cloud.isRosAvailable", true));
            // A stored 1000 skips both dialogs. Otherwise, when ROS is unavailable, a one-off
            // notice appears and 1000 is stored straight away; when ROS is available, the
            // stay-or-exit dialog appears.
            if ((showDemoModeDialogSetting != DoNotShowDemoModeCheckbox) && ci.IsRosAvailable == false)
            {
                DialogViewModel.ShowDialog(new StringsIds("ROSNewRsrDialogTitleRosNotEnabled"), new StringsIds("ROSNewRsrDialogLabelRosNotEnabled"), float.NaN,
                    DialogPlacement.NotSet, null, false, null, true, null, GNOrientation.Horizontal, UITestIDs.DialogBoxDemoMode);
                this.persistenceMgr.SetUserSetting(ShowDemoModeDialogSetting, DoNotShowDemoModeCheckbox);
            }
            else if (showDemoModeDialogSetting != DoNotShowDemoModeCheckbox)
            {
                // Both commands capture stay, and onClose reads it, so the last button pressed
                // decides. Closing without pressing either leaves stay false, which exits demo
                // mode.
                bool stay = false;

                MvxCommand confirmAction = new MvxCommand(() => { stay = true; }, null);
                MvxCommand declineAction = new MvxCommand(() => { stay = false; }, null);

                Action<DialogViewModel> onClose = delegate (DialogViewModel dlg)
                {
                    // A ticked box stores 1000 and suppresses future demo dialogs; an unticked box
                    // stores -1, so the dialog appears again next time.
                    persistenceMgr.SetUserSetting(ShowDemoModeDialogSetting, dlg.IsChecked ? DoNotShowDemoModeCheckbox : -1);
                    if (stay)
                    {
                        addDemoModeElements();
                    }
                    else
                    {
                        DemoModeHelper.SetDemoMode(false);
                        // Demo mode is switched off first, so initialization runs again in normal
                        // mode.
                        OnInitComplete();
                    }
                };

                var buttonViewModels = new List<DialogButtonViewModel>
                {
                    DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ROSNewRSRButtonStayInDemoMode"), confirmAction, true),
                    DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ROSNewRSRButtonExitDemoMode"), declineAction, true)
                    };

                DialogViewModel.ShowDialog(new StringsIds("ROSNewRSRDemoModeHeader"), new StringsIds("ROSNewRSRLabelDemoYouAreInDemoMode2"), buttonViewModels, float.NaN,
                DialogPlacement.NotSet, new StringsIds("ROSNewRSRLabelDemoModeDontShowAgain"), false, completionHandler: onClose,
                androidDismiss: true, orientation: GNOrientation.Horizontal, uitestid: UITestIDs.DialogBoxDemoMode);
            }
            else
            {
                addDemoModeElements();
            }

        }

        #endregion       

    }
}
