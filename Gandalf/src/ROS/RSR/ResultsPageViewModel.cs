/*
 * Final page of a sent request. It records the outcome once, chooses a close button, and shows
 * success or failure content. The close button depends on which root started the flow: a resend
 * root is closed, a request-from-empty root closes the launcher and the root, and otherwise the
 * page either offers a rollback or checks notification permission. In demo mode the content always
 * shows success and nothing is saved. Every content helper uses the same failure test.
 */
using System.Threading;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.DemoMode;
using Gandalf.Common.Extensions.Glide;
using Gandalf.Extensions;
using Gandalf.Managers.NotificationPermission;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Cloud;
using MvvmCross.ViewModels;
using MvvmCross;
using PageElementViewModel = Gandalf.ViewModels.Common.Pages.PageElementViewModel;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Common.Tracking;
using CyveZo.XPlatform.CloudCommonData;

namespace Gandalf.ROS.RSR
{
    public class ResultsPageViewModel : RsrPageViewModel<PageViewModelInitArguments>
    {
        private readonly IGNPresenter _presenter;

        public ResultsPageViewModel(IMvxNavigationService navigationService, IGNPresenter presenter)
            : base(navigationService)
        {
            HidesBackNavigation = true;
            _presenter = presenter;
        }

        protected override void OnInitComplete()
        {
            base.OnInitComplete();

            // Only a New flow is updated, so reopening the page never rewrites a saved
            // result. Demo mode never persists anything.
            if(!IsInDemoMode && StateData.FlowState == RsrFlowState.New)
            {
                // A Failed response status gives the Failed state. Any other status gives Sent.
                StateData.FlowState = StateData.Response.Status == RSRStatus.Failed ? RsrFlowState.Failed : RsrFlowState.Sent;
                StateDataManager.SaveFlow(StateData);
            }

            ToolbarButtonViewModel closeButton;

            // The resend root is checked before the request-from-empty root, so it wins if both
            // are set.
            if(RsrFlowManager.RsrResendRootViewModel != null)
            {
                SimplePageButtonCommand command = new SimplePageButtonCommand(async (vm) =>
                {
                    // Closes this page and then the root. Clearing the static reference afterwards
                    // keeps a later flow from closing a stale root.
                    await NavigationService.Close(this);
                    await NavigationService.Close(RsrFlowManager.RsrResendRootViewModel);
                    RsrFlowManager.RsrResendRootViewModel = null;
                }, (vm) => true);

                LabelViewModel label = CreateBoldButtonLabel(new StringsIds("RemoteOptimizationRFXInstallationLabelCloseAfterInstall"));
                closeButton = CreateButton(command, label);
            }
            else if(RsrFlowManager.RsrRequestFromEmptyRootViewModel != null)
            {
                SimplePageButtonCommand command = new SimplePageButtonCommand(async (vm) =>
                {
                    // The launcher is read before CancelFlow runs, so it comes from the state as
                    // it was before cancelling.
                    IMvxViewModel launcher = StateData?.LauncherParent;
                    CancelFlow();
                    if (launcher != null)
                    {
                        await NavigationService.Close(launcher);
                    }
                    await NavigationService.Close(RsrFlowManager.RsrRequestFromEmptyRootViewModel);
                    RsrFlowManager.RsrRequestFromEmptyRootViewModel = null;
                }, (vm) => true);

                LabelViewModel label = CreateBoldButtonLabel(new StringsIds("RemoteOptimizationRFXInstallationLabelCloseAfterInstall"));
                closeButton = CreateButton(command, label);
            }
            else
            {
                ROSDialogViewModel dialog = new ROSDialogViewModel();
                if (StateData.StartedFromFPR)
                {
                    // && binds tighter than ||, so demo mode alone selects rollback. Outside demo
                    // mode, rollback needs a Preferred comparison and an available RFX.
                    if (IsInDemoMode || StateData.ComparisonValue == FittingComparisonValue.Preferred && dialog.CheckIfAnyRfxAvailable())
                    {
                        closeButton = CreateCloseButton(CloseAndStartRollback);
                    }
                    else
                    {
                        closeButton = CreateCloseButton(StartNavigationDialogAsync);
                    }
                }
                else
                {
                    closeButton = CreateCloseButton(StartNavigationDialogAsync);
                }
            }
            Footer.AddButton(closeButton);
        }

        /// <summary>
        /// Closes this page first, then shows the turn-on dialog only when the notification
        /// settings check returns false.
        /// </summary>
        private async void StartNavigationDialogAsync()
        {
            await NavigationService.Close(this);
            INotificationPermissionManager notificationManager = Mvx.IoCProvider.GetSingleton<INotificationPermissionManager>();
            if (!await notificationManager.CheckNotificationSettingsStatus())
            {
                await notificationManager.ShowTurnOnNotificationsDialog();
            }
        }
        /// <summary>
        /// The wait starts before Close, so it can see the screen change that Close causes. The
        /// token cancels after 2000 ms. ContinueWith without options runs the rollback dialog
        /// whether the wait completes, fails or is cancelled.
        /// </summary>
        private async void CloseAndStartRollback()
        {
            CancellationTokenSource tokenSource = new CancellationTokenSource(System.TimeSpan.FromMilliseconds(2000));
            _presenter.WaitForActiveScreenChange(tokenSource.Token).ContinueWith(t =>
            {
                ShowOfferRollbackDialog();
            });

            await NavigationService.Close(this);
        }

        /// <summary>
        /// Elements with empty StringsIds surround the header, image and bold text. The auto-reply
        /// line uses a fixed demo string in demo mode, and otherwise the response's
        /// AutoReplyMessage.
        /// </summary>
        protected async override Task<PageElementViewModel[]> CreateItems()
        {
            return await Task.FromResult(new PageElementViewModel[]
                {
                    MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
                    MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
                    MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),

                    MessagePageElementViewModel.CreateDefaultCenteredWithText(GetHeaderText()),
                    MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
                    MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
                    ImagePageElementViewModel.CreateWithImage(GetImageName(), GetImageColor()),

                    MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
                    MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
                    MessagePageElementViewModel.CreateDefaultCenteredAndBoldWithText(GetTextInBold()),
                    MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
                    MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
                    MessagePageElementViewModel.CreateItalicsWithText(IsInDemoMode? new StringsIds("ROSNewRSRResultPageLabelDemoAutoReply") : new StringsIds(UITestIDs.AutoReplyMessage, StateData.Response.AutoReplyMessage)),
            });
        }

        /// <summary>
        /// Like the three helpers below, this treats the request as failed only outside demo mode
        /// with a Failed status, so demo mode always shows the success variant.
        /// </summary>
        StringsIds GetHeaderText()
        {
            return !IsInDemoMode && StateData.Response.Status == RSRStatus.Failed ? new StringsIds("ROSNewRSRResultsTitleSubmitFailed") : new StringsIds("ROSNewRSRResultsSuccessfulHeader");
        }

        StringsIds GetTextInBold()
        {
            // On failure the bold line gets an empty StringsIds.
            return !IsInDemoMode && StateData.Response.Status == RSRStatus.Failed ? new StringsIds() : new StringsIds("ROSNewRSRSuccessfulHCPMessageHeader");
        }

        string GetImageName()
        {
            return !IsInDemoMode && StateData.Response.Status == RSRStatus.Failed ? "con_alert_m" : "con_middle_check_l";
        }

        PelnoDor GetImageColor()
        {
            return !IsInDemoMode && StateData.Response.Status == RSRStatus.Failed ? SharedThemeManager.LightTheme.Alert : SharedThemeManager.LightTheme.Success;
        }
    }
}
