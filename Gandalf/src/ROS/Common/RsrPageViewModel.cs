/*
 * Provides the generic base for remote service request pages, with the same title, cancel and demo
 * handling as the non-generic class plus flow setup and request-limit checks. A page calls
 * DefaultInitRSRFlow to start a new flow and hook the wizard to the navigation flow manager's step
 * changes, then calls DefaultOnItemsCreatedFlow once its items exist. That method either hands
 * over to the demo flow or compares the cached open-request count with MaxCnt. It warns at one
 * below the limit and, at or above the limit, reduces the footer to a cancel button.
 * CheckForCreateItemsAsyc refreshes that count from the cloud.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gandalf.Classes;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.NavigationFlow;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking.Gandalf.Extensions;
using Persistence;

namespace Gandalf.ROS.Common
{
    /// <summary>
    /// Base view model for the pages of the remote service request flow
    /// </summary>
    public abstract class RsrPageViewModel<TParameter> : ROSPageViewModel<TParameter, RsrFlowManager, RsrFlow> where TParameter : class, new()
    {
        /// <summary>
        /// Logs under the non-generic RsrPageViewModel type, so both classes use the same logger
        /// name.
        /// </summary>
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RsrPageViewModel>();

        #region Constants

        /// <summary>
        /// Same key as the non-generic class, so a demo dialog opt-out in one applies to both.
        /// </summary>
        private const string ShowDemoModeDialogSetting = "Gandalf.ROS.RSR.LaunchViewModel.ShowDemoModeDialogSetting";
        // Magic number used to indicate that we shouldn't show the checkbox "Don't show this dialog again"
        public const int DoNotShowDemoModeCheckbox = 1000;
        /// <summary>
        /// With 5, an open-request count of 4 shows a warning and a count of 5 or more blocks new
        /// requests. The value is also the wizard step count used in the constructor.
        /// </summary>
        public const int MaxCnt = 5;

        #endregion
        #region Constructor(s)

        /// <summary>
        /// Set by DefaultInitRSRFlow, or on first use in DefaultDemoModeFlow if that runs first.
        /// </summary>
        private IPersistenceManager persistenceMgr;

        public RsrPageViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            Title = CreateTitle(new StringsIds("ROSNewRSRTitleNewServiceRequest"));
            WizardStatusViewModel = Gandalf.ViewModels.Common.Factories.WizardStatusViewModelFactory.Create(MaxCnt,"progress_1", true);
        }

        /// <summary>
        /// A New flow's stored entry is removed before the launcher closes, and the leave is
        /// tracked on both branches afterwards.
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

                await NavigationService.Close(StateData.Launcher);

                StateDataManager = null;
                StateData.Launcher = null;
                StateData = null;
            }
            else
            {
                base.CancelFlow();
            }

            if (!string.IsNullOrEmpty(LeaveView()))
            {
                Tracker.RSREvent().FittingRequestFinished("Leave", LeaveView());
            }
        }

        /// <summary>
        /// This function will initialize the RSR flow manager with the corresponding number of steps
        /// </summary>
        public void DefaultInitRSRFlow(int numberOfSteps, int currentStep = 0)
        {
            // Resolved as the shared navigation flow manager so the wizard can follow its step
            // changes.
            AutoNavigationFlowManager nfm = Mvx.IoCProvider.GetSingleton<INavigationFlowManager>() as AutoNavigationFlowManager;

            // The state data manager starts the flow for this page, and it becomes StateData with
            // its preflight result reset to None.
            var flow = StateDataManager.StartNewRsrFlow(this);
            StateData = flow;
            StateData.PreflightResult = RSRPreflightResult.None;
            // Replaces the wizard created in the constructor with one sized for this page's step
            // count.
            WizardStatusViewModel = Gandalf.ViewModels.Common.Factories.WizardStatusViewModelFactory.Create(numberOfSteps, "progress_1", true);
            // Removing the handler before adding it means repeated calls don't register it twice
            // on the same wizard.
            nfm.CurrentStepChanged -= this.WizardStatusViewModel.OnCurrentStepChanged; nfm.CurrentStepChanged += this.WizardStatusViewModel.OnCurrentStepChanged;
            WizardStatusViewModel.CurrentStep = currentStep;
            // Passes the concrete page type, not the base class.
            nfm.StartListeningToViewModelChanges(GetType());

            // The persistence manager is fetched here by blocking on its task, so
            // DefaultDemoModeFlow finds it already set.
            var t = Singleton.Get<IPersistenceManager>(); t.Wait(); persistenceMgr = t.Result;
        }

        /// <summary>
        /// Called when the view has finished loading, this function performs the necessary checks before letting the user create and RSR
        /// </summary>
        public void DefaultOnItemsCreatedFlow(Action addDemoModeElements, bool ShouldPerformRSRCountChecks = true)
        {
            _ = CloudManager.Consent.CloudAvailability;
            if (IsInDemoMode)
            {
                // In demo mode no reason to check for counting and logic, but we need continue the behavior
                DefaultDemoModeFlow(addDemoModeElements);
            }
            else
            {
                // We are not in demo mode, continue as planned
                if ((this.StateData == null || !this.StateData.StartedFromFPR) & ShouldPerformRSRCountChecks)
                {
                    // Reached when there is no state data or the flow wasn't started from FPR, and
                    // the caller allows the checks; & evaluates both operands. The count comes
                    // from ROSCacheHelper, which CheckForCreateItemsAsyc updates from the cloud.
                    int rsrCount = ROSCacheHelper.GetRsrCount();
                    logger.Trace("Count of open RSRs within last 30 days: {0}", rsrCount);

                    // With MaxCnt 5, a count of exactly 4 shows the last-request notice, but the
                    // page keeps its buttons.
                    if (rsrCount == (MaxCnt - 1))
                    {
                        DialogViewModel.ShowDialog(new StringsIds("ROSNewRSR5thHeader"), new StringsIds("ROSNewRSRLabel5thRequest"), float.NaN,
                            DialogPlacement.NotSet, null, false, null, true, null, GNOrientation.Horizontal, UITestIDs.DialogBoxNotification);
                    }

                    // A count of 5 or more empties the footer, leaving only a right-aligned
                    // cancel, and adds a close button to the wizard. The wizard's first button, if
                    // any, is recoloured with the theme's element colour.
                    if (rsrCount >= MaxCnt)
                    {
                        DialogViewModel.ShowDialog(new StringsIds("ROSNewRSRLabelRequestLimitHeader"), new StringsIds("ROSNewRSRLabel6thRequest"), float.NaN,
                            DialogPlacement.NotSet, null, false, null, true, null, GNOrientation.Horizontal, UITestIDs.DialogBoxNotification);

                        // don't allow any new requests
                        Footer.ButtonList.Clear();
                        Footer.AddButton(CreateCancelButton(Alignment.Right));
                        if (WizardStatusViewModel != null)
                        {
                            WizardStatusViewModel.AddCloseButton(this);
                            var firstButton = WizardStatusViewModel.ButtonList?.FirstOrDefault();
                            if (firstButton != null)
                            {
                                firstButton.NormalColor = SharedThemeManager.LightTheme.Element;
                            }
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Called when the demo mode is active. 
        /// Adds the demo mode elements to the viewmodel and shows the demo mode dialog when needed.
        /// </summary>
        public void DefaultDemoModeFlow(Action addDemoModeElements)
        {
            // Matches the non-generic DefaultDemoModeFlow: elements are added first, then the
            // stored setting and ROS availability choose the dialog.
            addDemoModeElements();

            if (this.persistenceMgr == null)
            {
                var t = Singleton.Get<IPersistenceManager>(); t.Wait(); this.persistenceMgr = t.Result;
            }
            int showDemoModeDialogSetting = this.persistenceMgr.GetUserSettingAsInt(ShowDemoModeDialogSetting);
            var ci = CyveZo.App.Cloud.CloudAvailabilityInfo.Get(this.persistenceMgr.GetUserSettingAsBool("testSettings.cloud.isRfuAvailable", true), this.persistenceMgr.GetUserSettingAsBool("testSettings.cloud.isRosAvailable", true));
            // A stored 1000 skips both dialogs. Otherwise, ROS unavailable shows a one-off notice
            // and stores 1000 at once.
            if ((showDemoModeDialogSetting != DoNotShowDemoModeCheckbox) && ci.IsRosAvailable == false)
            {
                DialogViewModel.ShowDialog(new StringsIds("ROSNewRsrDialogTitleRosNotEnabled"), new StringsIds("ROSNewRsrDialogLabelRosNotEnabled"), float.NaN,
                    DialogPlacement.NotSet, null, false, null, true, null, GNOrientation.Horizontal, UITestIDs.DialogBoxDemoMode);
                this.persistenceMgr.SetUserSetting(ShowDemoModeDialogSetting, DoNotShowDemoModeCheckbox);
            }
            else if (showDemoModeDialogSetting != DoNotShowDemoModeCheckbox)
            {
                // Both commands capture stay, and onClose reads it. Closing without pressing
                // either button leaves it false, which exits demo mode.
                bool stay = false;

                MvvmCross.Commands.MvxCommand confirmAction = new MvvmCross.Commands.MvxCommand(() => { stay = true; }, null);
                MvvmCross.Commands.MvxCommand declineAction = new MvvmCross.Commands.MvxCommand(() => { stay = false; }, null);

                Action<DialogViewModel> onClose = delegate (DialogViewModel dlg)
                {
                    // Ticked stores 1000 and stops future dialogs; unticked stores -1.
                    persistenceMgr.SetUserSetting(ShowDemoModeDialogSetting, dlg.IsChecked ? DoNotShowDemoModeCheckbox : -1);
                    if (stay)
                    {
                        addDemoModeElements();
                    }
                    else
                    {
                        DemoModeHelper.SetDemoMode(false);
                        // Runs with demo mode already off, so initialization repeats in normal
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

        /// <summary>
        /// Synchronizes the RSR count with the cloud.
        /// </summary>
        public async void CheckForCreateItemsAsyc()
        {
            // Because this is async void, an exception can't reach the caller, so a failed sync is
            // only logged here.
            try
            {
                await ROSCacheHelper.SynchronizeRsrCount();
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to sync RSR count with cloud.");
            }
        }      

        #endregion

        /// <summary>
        /// Shows the "Offer Rollback" dialog.
        /// </summary>
        public void ShowOfferRollbackDialog()
        {
            // A new dialog view model is created for each call, and the page keeps no reference to
            // it.
            var ROSDialogViewModel = new ROSDialogViewModel();
            ROSDialogViewModel.OfferRollback();
        }

    }
}
