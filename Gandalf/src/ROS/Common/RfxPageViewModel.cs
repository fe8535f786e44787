/*
 * Provides the base for pages of the remote fine-tuning flow in two forms: one fixed to
 * PageViewModelInitArguments and one generic over the page parameter, with matching behaviour.
 * Construction adds an optional cancel button and a wizard status bar. Once initialization
 * completes, the title is chosen from the flow state's action. Cancelling with state data present
 * tracks the leave, closes the launcher or this page, tears down the state data, unhooks the
 * wizard from step changes and clears the flow manager singleton. Without state data it tracks the
 * leave and hands over to the base cancel.
 */
using System;
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ROS.Common
{
    /// <summary>
    /// Base view model for the pages of the remote fine-tuning flow
    /// </summary>
    public abstract class RfxPageViewModel : ROSPageViewModel<PageViewModelInitArguments, RfxFlowManager, RfxFlowStateData>
    {
        /// <summary>
        /// Used for trace entries when the title is placed and for errors when clearing the flow
        /// manager fails.
        /// </summary>
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RfxPageViewModel>();

        #region Constructor(s)

        /// <summary>
        /// Public pages get a cancel button by default; a derived page that must not offer one
        /// calls the protected overload with false.
        /// </summary>
        public RfxPageViewModel(IMvxNavigationService navigationService) : this(navigationService, true) { }

        protected RfxPageViewModel(IMvxNavigationService navigationService, bool createCancelButton) : base(navigationService)
        {
            if (createCancelButton)
            {
                Footer.AddButton(CreateCancelButton());
            }
            // Each page starts with a wizard status bar, and SetTitle checks that bar's title to
            // decide where the title goes. The first argument is the value DefaultInitRSRFlow
            // passes as its step count.
            WizardStatusViewModel = WizardStatusViewModelFactory.Create(5, "progress_1",true);
        }

        #endregion Constructor(s)

        #region Overrides

        /// <summary>
        /// Runs SetAutomaticTitle after the base step, so the title reflects whatever StateData
        /// holds at that point.
        /// </summary>
        protected override void OnInitComplete()
        {
            base.OnInitComplete();
            SetAutomaticTitle();
        }

        #endregion Overrides

        #region General Methods

        /// <summary>
        /// Any action other than Apply or Undefined, for example RollBack or RollBackDispenser,
        /// gives the restore title. Apply, Undefined or no state data gives the prepare title. The
        /// method is virtual so a page can choose its own title.
        /// </summary>
        protected virtual void SetAutomaticTitle()
        {
            if (StateData != null && StateData.Action != PageViewModelAction.Apply && StateData.Action != PageViewModelAction.Undefined)
            {
                SetTitle(new StringsIds("RFTRestoreTitle"));
            }
            else
            {
                SetTitle(new StringsIds("RemoteOptimizationRFXInstallationTitlePrepare"));
            }
        }

        /// <summary>
        /// The title goes onto the wizard status bar only when that bar already shows title text.
        /// Otherwise, including when there is no bar at all, the page's own Title receives it.
        /// Serialization is wrapped in a lambda, so the JSON is built only if the logger evaluates
        /// the argument.
        /// </summary>
        private void SetTitle(StringsIds title)
        {
            if (WizardStatusViewModel != null)
            {
                if (WizardStatusViewModel.Title?.Text != null)
                {
                    logger.Trace("WizardStatusViewModel BEFORE update: {0}", new LogArgumentDeferred(() => JsonConvert.SerializeObject(WizardStatusViewModel)));
                    WizardStatusViewModel.Title = CreateTitle(title);
                    logger.Trace("WizardStatusViewModel AFTER update: {0}", new LogArgumentDeferred(() => JsonConvert.SerializeObject(WizardStatusViewModel)));
                }
                else
                {
                    logger.Trace("WizardStatusViewModel not updated, setting title directly");
                    Title = CreateTitle(title);
                }
            }
            else
            {
                logger.Trace("WizardStatusViewModel not updated, setting title directly");
                Title = CreateTitle(title);
            }
        }

        #endregion (General Methods)

        #region ROSCacheHelper
        /// <summary>
        /// These read ROSCacheHelper's shared caches on every access instead of keeping a copy per
        /// page.
        /// </summary>
        protected RftCache RftCache { get { return ROSCacheHelper.RftCache; } }
        protected RsrCache RsrCache { get { return ROSCacheHelper.RsrCache; } }
        protected RsrRequestCache RsrRequestCache { get { return ROSCacheHelper.RsrRequestCache; } }
        #endregion ROSCacheHelper

        /// <summary>
        /// Because the method is async void, callers can't await it, and the teardown after the
        /// first await finishes after CancelFlow has already returned.
        /// </summary>
        protected override async void CancelFlow()
        {
            if (StateData != null)
            {
                // The leave is tracked only when LeaveView returns something other than an empty
                // string.
                if (LeaveView() != string.Empty)
                    {
                        Tracker.RSREvent().FineTuningInstalled(GetStateDataAction(), LeaveView(), "Leave");
                    }
                NavigationWillOccur();

                // When the flow has a launcher, the launcher is closed; otherwise only this page
                // is closed.
                if (StateData.Launcher != null)
                {
                    await NavigationService.Close(StateData.Launcher);
                }
                else
                {
                    await NavigationService.Close(this);
                }

                // Order matters: the manager reference is dropped, the flow is told it closed and
                // is then disposed, and only after that is StateData cleared, because
                // HandleFlowClosed and Dispose still use the instance.
                StateDataManager = null;

                StateData.HandleFlowClosed();

                StateData.Dispose();
                StateData = null;

                (Mvx.IoCProvider.GetSingleton<INavigationFlowManager>() as AutoNavigationFlowManager).CurrentStepChanged -= WizardStatusViewModel.OnCurrentStepChanged;
                // Runs after the wizard has been unhooked from the flow manager's step changes. If
                // a list page is registered, it is told the installation completed.
                RfxFlowManager.RfxListViewModel?.HandleRftInstallationCompleted();
                // A failure to resolve or clear the RfxFlowManager singleton is logged and
                // swallowed, so the cancel still runs to its end.
                try
                {
                    Mvx.IoCProvider.GetSingleton<RfxFlowManager>().Clear();
                }
                catch (Exception e)
                {
                    logger.Error(e, "Falied to get MVX singleton RfxFlowManager when cancelling flow");
                }

            }
            else
            {
                // With no state data, GetStateDataAction yields New, and the leave is tracked with
                // the fixed view name MyRequest.
                Tracker.RSREvent().FineTuningInstalled(GetStateDataAction(), "MyRequest", "Leave");

                base.CancelFlow();
            }
        }

        /// <summary>
        /// Maps the flow action to a tracking label: RollBack gives Previous, RollBackDispenser
        /// gives Clinic, and any other action or missing state data gives New.
        /// </summary>
        protected string GetStateDataAction()
        {
            string tmpAction = "New";
            if (StateData != null)
            {
                if (StateData.Action == PageViewModelAction.RollBack)
                {
                    tmpAction = "Previous";
                }
                else if (StateData.Action == PageViewModelAction.RollBackDispenser)
                {
                    tmpAction = "Clinic";
                }
            } 
            return tmpAction;
        }
    }


    /// <summary>
    /// Base view model for the pages of the remote fine-tuning flow
    /// </summary>
    public abstract class RfxPageViewModel<TParameter> : ROSPageViewModel<TParameter, RfxFlowManager, RfxFlowStateData> where TParameter : class, new()
    {
        /// <summary>
        /// Logs under the non-generic RfxPageViewModel type, so both classes use the same logger
        /// name.
        /// </summary>
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RfxPageViewModel>();

        #region Constructor(s)

        public RfxPageViewModel(IMvxNavigationService navigationService) : this(navigationService, true) { }

        /// <summary>
        /// Same construction as the non-generic class: an optional cancel button, then the wizard
        /// status bar.
        /// </summary>
        protected RfxPageViewModel(IMvxNavigationService navigationService, bool createCancelButton) : base(navigationService)
        {
            if (createCancelButton)
            {
                Footer.AddButton(CreateCancelButton());
            }
            WizardStatusViewModel = WizardStatusViewModelFactory.Create(5,"progress_1", true);
        }

        #endregion Constructor(s)

        #region Overrides

        protected override void OnInitComplete()
        {
            base.OnInitComplete();
            SetAutomaticTitle();
        }

        #endregion Overrides

        #region General Methods

        /// <summary>
        /// Same rule as the non-generic class: Apply, Undefined or no state data gives the prepare
        /// title, and any other action gives the restore title.
        /// </summary>
        protected virtual void SetAutomaticTitle()
        {
            if (StateData != null && StateData.Action != PageViewModelAction.Apply && StateData.Action != PageViewModelAction.Undefined)
            {
                SetTitle(new StringsIds("RFTRestoreTitle"));
            }
            else
            {
                SetTitle(new StringsIds("RemoteOptimizationRFXInstallationTitlePrepare"));
            }
        }

        /// <summary>
        /// The wizard bar receives the title only if it already shows title text; otherwise the
        /// page Title is set.
        /// </summary>
        private void SetTitle(StringsIds title)
        {
            if (WizardStatusViewModel != null)
            {
                if (WizardStatusViewModel.Title?.Text != null)
                {
                    logger.Trace("WizardStatusViewModel BEFORE update: {0}", new LogArgumentDeferred(() => JsonConvert.SerializeObject(WizardStatusViewModel)));
                    WizardStatusViewModel.Title = CreateTitle(title);
                    logger.Trace("WizardStatusViewModel AFTER update: {0}", new LogArgumentDeferred(() => JsonConvert.SerializeObject(WizardStatusViewModel)));
                }
                else
                {
                    logger.Trace("WizardStatusViewModel not updated, setting title directly");
                    Title = CreateTitle(title);
                }
            }
            else
            {
                logger.Trace("WizardStatusViewModel not updated, setting title directly");
                Title = CreateTitle(title);
            }
        }

        #endregion (General Methods)

        #region ROSCacheHelper
        protected RftCache RftCache { get { return ROSCacheHelper.RftCache; } }
        protected RsrCache RsrCache { get { return ROSCacheHelper.RsrCache; } }
        protected RsrRequestCache RsrRequestCache { get { return ROSCacheHelper.RsrRequestCache; } }
        #endregion ROSCacheHelper

        /// <summary>
        /// Same teardown sequence as the non-generic class, in the same order: close, drop the
        /// manager, HandleFlowClosed, Dispose, then clear StateData.
        /// </summary>
        protected override async void CancelFlow()
        {
            if (StateData != null)
            {
                if (LeaveView() != string.Empty)
                    {
                        Tracker.RSREvent().FineTuningInstalled(GetStateDataAction(), LeaveView(), "Leave");
                    }
                NavigationWillOccur();

                if (StateData.Launcher != null)
                {
                    await NavigationService.Close(StateData.Launcher);
                }
                else
                {
                    await NavigationService.Close(this);
                }

                StateDataManager = null;

                StateData.HandleFlowClosed();

                StateData.Dispose();
                StateData = null;

                (Mvx.IoCProvider.GetSingleton<INavigationFlowManager>() as AutoNavigationFlowManager).CurrentStepChanged -= WizardStatusViewModel.OnCurrentStepChanged;
                RfxFlowManager.RfxListViewModel?.HandleRftInstallationCompleted();
                try
                {
                    Mvx.IoCProvider.GetSingleton<RfxFlowManager>().Clear();
                }
                catch (Exception e)
                {
                    logger.Error(e, "Falied to get MVX singleton RfxFlowManager when cancelling flow");
                }
                
            }
            else
            {
                Tracker.RSREvent().FineTuningInstalled(GetStateDataAction(), "MyRequest", "Leave");

                base.CancelFlow();
            }
        }

        /// <summary>
        /// RollBack gives Previous, RollBackDispenser gives Clinic, and anything else gives New.
        /// </summary>
        protected string GetStateDataAction()
        {
            string tmpAction = "New";
            if (StateData != null)
            {
                if (StateData.Action == PageViewModelAction.RollBack)
                {
                    tmpAction = "Previous";
                }
                else if (StateData.Action == PageViewModelAction.RollBackDispenser)
                {
                    tmpAction = "Clinic";
                }
            }
            return tmpAction;
        }
    }
}
