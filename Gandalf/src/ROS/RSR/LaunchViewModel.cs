/*
 * Opening page of a request flow: it first shows a single loading element, then a help title, a
 * message and a flow description, with Cancel and Start buttons in the footer. Start creates a new
 * RsrFlow through StateDataManager, attaches the wizard status to the navigation-flow manager's
 * step changes, and opens PreFlightViewModel with the new flow's Id. The wizard status close
 * button asks for confirmation before closing this page. The footer is built in one of two ways,
 * depending on whether DefaultOnItemsCreatedFlow ran the demo-mode callback.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Common.Extensions.Glide;
using Gandalf.Common.NavigationBase;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ROS.RSR.Questions;
using Gandalf.ROS.RSR.Responses;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using NovaSparkle.Feature;
using NovaSparkle.Managers.TelecarePairing;
using PageElementViewModel = Gandalf.ViewModels.Common.Pages.PageElementViewModel;
using Persistence;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ROS.RSR
{
    [NavigationFlow(flowRoot: true)]
    public class LaunchViewModel : RsrPageViewModel<PageViewModelInitArguments>
    {
        /// <summary>
        /// Set once in the constructor from the Result of the singleton lookup.
        /// </summary>
        IPersistenceManager persistenceMgr;

        public LaunchViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
            persistenceMgr = Singleton.Get<IPersistenceManager>().Result;
            // Until other elements are loaded, the page holds one loading element that carries the
            // loading message.
            Elements.Reload(new LoadingViewModel[]
            {
                new LoadingViewModel
                {
                    Message = new StringsIds("RemoteOptimizationRFXDetailsLoadingMessage")
                }
            });


            // Tracks the visit as soon as the view model is constructed.
            Tracker.NavigationEvent().NavigatedTo(ViewType.Normal);
        }

        /// <summary>
        /// Fixed view name returned to the base class's leave hook.
        /// </summary>
        protected override string LeaveView()
        {
            return "LaunchScreen";
        }

        /// <summary>
        /// Runs from the Start button command. The flow is created first because its Id is what
        /// PreFlightViewModel receives to find its state.
        /// </summary>
        private async void StartRsr()
        {
            RsrFlow rsrFlow = StateDataManager.StartNewRsrFlow(this);
            // ResultsPageViewModel reads StartedFromFPR to choose its close behaviour, so flows
            // begun here always take its non-FPR path.
            rsrFlow.StartedFromFPR = false;

            // The concrete AutoNavigationFlowManager is needed because the event and
            // StartListeningToViewModelChanges are used directly on it.
            AutoNavigationFlowManager m = MvvmCross.Mvx.IoCProvider.GetSingleton<INavigationFlowManager>() as AutoNavigationFlowManager;
            // Removing the handler before adding it keeps exactly one subscription when Start is
            // pressed more than once.
            m.CurrentStepChanged -= WizardStatusViewModel.OnCurrentStepChanged;
            m.CurrentStepChanged += WizardStatusViewModel.OnCurrentStepChanged;
            m.StartListeningToViewModelChanges(GetType(), false);

            // Only the flow Id is passed, and the next page loads its state by that Id.
            await NavigationService.Navigate<PreFlightViewModel, PageViewModelInitArguments>(
                new PageViewModelInitArguments
                {
                    FlowId = rsrFlow.Id
                });
        }

        /// <summary>
        /// The footer is cleared first and then DefaultOnItemsCreatedFlow is given
        /// AddDemoModeElements. The normal buttons below are added only when the footer is still
        /// empty afterwards, so they never stack on top of the demo-mode buttons.
        /// </summary>
        protected override void OnItemsCreatedAsync()
        {
            base.OnInitComplete();
            this.Footer.ButtonList.Clear();
            this.DefaultOnItemsCreatedFlow(AddDemoModeElements, true);

            if (Footer.ButtonList.Count == 0)
            {
                Footer.AddButton(CreateCancelButton(Alignment.Right));

                // The command's can-execute delegate always returns true, so Start is never
                // disabled.
                Footer.AddButton(CreateButton(new SimplePageButtonCommand((m) => StartRsr(), (m) => true), CreateButtonLabel(new StringsIds("RemoteOptimizationRFXInstallationButtonStart"), SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveRight)));


                // Some pages have no wizard status. FirstOrDefault covers an empty button list, so
                // the recolouring is skipped when no button exists.
                if (WizardStatusViewModel != null)
                {
                    WizardStatusViewModel.AddCloseButton(ShowDialogClose);
                    var button = WizardStatusViewModel.ButtonList.FirstOrDefault();
                    if (button != null)
                        button.NormalColor = SharedThemeManager.LightTheme.Element;
                }
            }
        }

        /// <summary>
        /// Confirmation shown by the wizard status close button. The default button closes this
        /// page through NavigationService, and the bold button has no command.
        /// </summary>
        private void ShowDialogClose()
        {
            DialogViewModel.ShowDialog(new StringsIds("FPRAbortAlertHeader"),
                                   new StringsIds("FPRAbortAlertBody"),
                                   new DialogButtonViewModel[]
                                   {
                                            DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("RemoteOptimizationRFXInstallationLabelCloseAfterInstall"), new MvvmCross.Commands.MvxCommand(async () => await NavigationService.Close(this)), true),
                                            DialogViewModelInitArguments.CreateBoldButton(new StringsIds("FPRAbortAlertButtonLabelDontClose"), null, true)
                                   },
                                   orientation: GNOrientation.Vertical,
                                   uitestid: UITestIDs.DialogBoxAreYouSure);
        }

        /// <summary>
        /// Demo-mode footer with the same Cancel and Start buttons. Start gets explicit type and
        /// alignment arguments here. Clearing first keeps repeated calls from adding the buttons
        /// twice.
        /// </summary>
        private void AddDemoModeElements()
        {
            this.Footer.ButtonList.Clear();
            Footer.AddButton(CreateCancelButton(Alignment.Right));
            Footer.AddButton(CreateButton(new SimplePageButtonCommand((m)=>StartRsr(), (m) => true), CreateButtonLabel(new StringsIds("RemoteOptimizationRFXInstallationButtonStart"), SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveRight), null, ToolbarButtonType.Standard, Alignment.Default, Alignment.Left));

        }

        /// <summary>
        /// CheckForCreateItemsAsyc is called before the list is built. The elements are built
        /// synchronously and wrapped with Task.FromResult, so nothing runs in the background.
        /// </summary>
        protected override async Task<PageElementViewModel[]> CreateItems()
        {
            CheckForCreateItemsAsyc();

            return await Task.FromResult(new PageElementViewModel[]
            {
                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),
                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("ROSNewRsrLabelNeedHelpTitle")),
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds("ROSNewRSRMessage")),
                new FlowDescriptionViewModel(),
            });
        }
    }
}
