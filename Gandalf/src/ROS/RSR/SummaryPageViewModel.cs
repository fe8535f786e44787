/*
 * Summary page of the RSR flow. It shows the request summary with editable title and message, and
 * sends the request through the cloud. It starts with a loading element until CreateItems builds
 * the page. For failed flows it first checks service availability and, when the service is down,
 * shows unavailable elements with no send button. OnInitComplete chooses between new-flow buttons
 * and retry mode. A send runs under a 30-second timeout. Its finally block caches a failed new
 * request or removes a cached one that has since been sent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.ROS.Common;
using MvvmCross.Navigation;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using Gandalf.NavigationFlow;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Model;
using Gandalf.Classes;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Common;

namespace Gandalf.ROS.RSR
{
    [NavigationFlow(true)]
    public class SummaryPageViewModel : RsrPageViewModel<PageViewModelInitArguments>
    { 
        /// <summary>
        /// Caps the title entry at 20 characters and the description at 500.
        /// </summary>
        const int MaxTitleLength = 20;
        const int MaxMessageLength = 500;

        static readonly ILogger logger = LogProvider.LogManager.GetLogger<SummaryPageViewModel>();       
        /// <summary>
        /// Replaced in CreateItems, which also moves the change handler to the new element.
        /// </summary>
        LargeTextEntryPageElementViewModel customMessage = new LargeTextEntryPageElementViewModel(null, new StringsIds("RosNewRsrCustomMessageTemplateText")) { MaxLength = MaxMessageLength, BorderWidth = 1f };

        SimplePageButtonCommand sendToDispenserCommand;
        ToolbarButtonViewModel sendToDispenserButtonViewModel;
        TextEntryPageElementViewModel customTitle;
        /// <summary>
        /// Set for any flow that is not New. After a successful send it skips saving the flow
        /// through StateDataManager.
        /// </summary>
        private bool isRetry;
        readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Set by the availability check in CreateItems and read when the footer button is added.
        /// </summary>
        private volatile bool isRosDisabled;

        public SummaryPageViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
            ShowSpinnerOnLastButton = true;
            // The command ignores its parameter and always acts on this page.
            sendToDispenserCommand = new SimplePageButtonCommand(async m => await SendToDispenser(this), m => CanSendToDispenser(this));
            sendToDispenserButtonViewModel = CreateButton(sendToDispenserCommand, CreateAlternateButtonLabel(new StringsIds("ROSNewRSRButtonSendToDispenser")), null, ToolbarButtonType.Standard, Alignment.Right);
            // Every text change re-evaluates CanSendToDispenser, so button enabling follows the
            // message text.
            customMessage.TextViewModel.PropertyChanged += CustomMessage_PropertyChanged;
            Elements.Reload(new[] 
            { 
                new LoadingViewModel()
                {
                    Message = new StringsIds("RemoteOptimizationRFXDetailsLoadingMessage")
                }
            });
        }

        protected override void OnItemsCreatedAsync()
        {
            base.OnItemsCreatedAsync();
            // The send button is left out when the service is disabled.
            if (!isRosDisabled)
            {
                Footer.AddButton(sendToDispenserButtonViewModel);
            }
        }

        protected override void OnInitComplete()
        {
            base.OnInitComplete();
            // A New flow gets back and confirm-cancel buttons. Any other case, including null
            // StateData, switches to retry mode with the failed title and the retry label.
            if (StateData != null &&
                StateData.FlowState == RsrFlowState.New)
            {
                Footer.AddButton(CreateGoToPreviousButton());
                Footer.AddButton(CreateRsrCancelButtonWithConfirmation());
            }
            else
            {
                this.Title.Text = new StringsIds("ROSNewRSRTitleFailed");
                sendToDispenserButtonViewModel.Label.Text = new StringsIds("ROSNewRSRButtonRetrySendToDispenser");
                isRetry = true;

                RsrFlowManager.RsrResendRootViewModel = this;
            }
            //If wizard should be shown but we failed we have to create a default Wizard Header.
            if (StateData != null &&
                StateData.FlowState == RsrFlowState.Failed)
            {
                if (WizardStatusViewModel == null)
                {
                    Header = new WizardStatusViewModel(null);
                    Header.ColorStyle = ColorStyles.Light;
                    this.Header.AddBackButton(this);
                    Header.Title = this.Title;
                }
                else
                {
                    Header = WizardStatusViewModel;
                    Header.AddBackButton(this);
                    Header.Title = this.Title;
                }
                WizardStatusViewModel = null;
            }
        }

        protected override async Task<PageElementViewModel[]> CreateItems()
        {
            // The title entry is prefilled with the flow title and limited to MaxTitleLength.
            customTitle = new TextEntryPageElementViewModel(StateData.Title) { MaxLength = MaxTitleLength };
            if (StateData != null &&
                StateData.FlowState == RsrFlowState.Failed)
            {
                var cloudManager = await Singleton.Get<ICloudManager>();
                try
                {
                    bool isAvailable = await cloudManager.Register.IsRemoteOptimizationServiceAvailableAsync();
                    isRosDisabled = !isAvailable;
                }
                catch (NoNetworkException)
                {
                    // No network does not count as disabled. A dialog is shown and the normal
                    // elements are still built, so the retry button stays.
                    isRosDisabled = false;
                    DialogViewModel.ShowDialog(new StringsIds("ROSExceptionAlertTitleNoNetwork"), new StringsIds("ROSExceptionAlertMessageNoNetwork"), uitestid: UITestIDs.DialogBoxNetworkIssue);
                }
                catch (Exception e)
                {
                    logger.Error(e, "Could not determine if ROS is available or not because Cloud Manager threw exception");
                    // Any other failure of the check is treated as the service being disabled.
                    isRosDisabled = true;
                }
              
                if (isRosDisabled)
                {
                    // Clears any buttons already added, so only the unavailable elements remain.
                    Footer.ButtonList.Clear();
                    return RosStylingHelper.CreateCloudUnavailableElements().ToArray();
                }
            }
            if (customMessage != null && customMessage.TextViewModel != null)
            {
                // The old element's handler is detached before replacement, so the discarded
                // element stops re-querying the command.
                customMessage.TextViewModel.PropertyChanged -= CustomMessage_PropertyChanged;
            }
            customMessage = new LargeTextEntryPageElementViewModel(this.StateData?.Message, new StringsIds("RosNewRsrCustomMessageTemplateText")) { MaxLength = MaxMessageLength, BorderWidth = 1f};
            customMessage.TextViewModel.PropertyChanged += CustomMessage_PropertyChanged;
            // Builds three sections in order: the request summary, the editable title and the
            // editable description. Task.FromResult wraps the array that is already built.
            return await Task.FromResult(new PageElementViewModel[]
            {
                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()), 

                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("ROSNewRSRSummaryTitle").ToUpper()),
                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),
                MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
                MessagePageElementViewModel.CreateDefaultWithText(this.StateData.Summary),
                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),

                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("ROSNewRSRSummaryTitleRequestTitle")),
                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),
                this.customTitle, 
                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),

                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("ROSNewRSRSummaryLabelDescriptionTitle")),
                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),
                this.customMessage, 
            });

        }

        protected override string LeaveView()
        {
            return "Summary";
        }

        async Task SendToDispenser(RsrPageViewModel<PageViewModelInitArguments> model)
        {
            // Setting busy and re-querying the command first makes CanSendToDispenser return
            // false, which blocks a second tap during the send.
            IsBusy = true;
            IsUsingNetwork = true;
            sendToDispenserCommand.RaiseCanExecuteChanged();
            try
            {
                if (StateData != null)
                {
                    // The edited texts are copied into the state before sending, so the
                    // questionnaire and any cached entry carry them.
                    StateData.Title = customTitle.TextViewModel.Text;
                    StateData.Message = customMessage.TextViewModel.Text;
                }
                var ctSource = new System.Threading.CancellationTokenSource();
                // When offline, no attempt is made and the flow is marked Failed at once.
                if (!CloudManager.IsCloudAvailable)
                {
                    DialogViewModel.ShowDialog(new StringsIds("ROSExceptionAlertTitleNoNetwork"), new StringsIds("ROSExceptionAlertMessageNoNetwork"), uitestid: UITestIDs.DialogBoxNetworkIssue);
                    StateData.FlowState = RsrFlowState.Failed;
                }
                else
                {
                    // The helper gets ctSource so it can cancel the token that the inner send
                    // checks between steps.
                    await CancellationAndTimeoutHelper.Run(SendToDispenser(model, ctSource.Token), TimeSpan.FromSeconds(30), ctSource, true);
                }
            }
            catch (NoDevicesConnectedException)
            {
                // A disconnected hearing system gets its own dialog. Any other exception shows the
                // generic request-failed dialog.
                DialogViewModel.ShowDialog(new StringsIds("ROSExceptionAlertTitleRequestFailedCaption2"), new StringsIds("ROSExceptionAlertTitleRequestFailed2"), uitestid: UITestIDs.DialogBoxHiNotConnected);
                StateData.FlowState = RsrFlowState.Failed;
            }
            catch (Exception)
            {
                DialogViewModel.ShowDialog(new StringsIds("ROSExceptionAlertTitleRequestFailed"), new StringsIds("ROSExceptionAlertMessageRequestFailed"), uitestid: UITestIDs.DialogBoxNetworkIssue);
                StateData.FlowState = RsrFlowState.Failed;
            }
            finally
            {
                IsBusy = false;
                IsUsingNetwork = false;
                // A failed request not yet cached is stored for a later retry; a cached request is
                // removed only once it has been sent, and stays cached when the retry fails again.
                var index = ROSCacheHelper.RsrRequestCache.Items.IndexOf(this.StateData);
                if (this.StateData.FlowState == RsrFlowState.Failed &&
                    index < 0)
                {
                    // Device ids are filled in only when the hearing system is fully connected and
                    // registration info exists. Otherwise the request is cached without them.
                    if ((await Singleton.Get<IHearingModel>()).LiveHearingSystem.HearingSystemFullyConnected() &&
                        ROSCacheHelper.CloudManager.CurrentRegistrationInfo != null)
                    {
                        this.StateData.LeftHiIdAsString = ROSCacheHelper.CloudManager.CurrentRegistrationInfo.HILeftInfo?.HIIDAsString;
                        this.StateData.RightHiIdAsString = ROSCacheHelper.CloudManager.CurrentRegistrationInfo.HIRightInfo?.HIIDAsString;
                    }
                    ROSCacheHelper.RsrRequestCache.Items.Add(this.StateData);
                    ROSCacheHelper.RsrRequestCache.Save();
                }
                else if (index >= 0 && this.StateData.FlowState != RsrFlowState.Failed)
                {
                    ROSCacheHelper.RsrRequestCache.Items.RemoveAt(index);
                    ROSCacheHelper.RsrRequestCache.Save();
                }
                // Re-queried after IsBusy is cleared, so the button can become enabled again.
                sendToDispenserCommand.RaiseCanExecuteChanged();
            }
        }

        async Task<bool> SendToDispenser(RsrPageViewModel<PageViewModelInitArguments> model, System.Threading.CancellationToken cancelToken)
        {
            // The questionnaire is built before the state is reset.
            var questionnaire = StateData?.CreateQuestionnaire();
            // Resetting a previous Failed state to New lets a retry that succeeds leave the cache
            // in the finally block.
            this.StateData.FlowState = RsrFlowState.New;
            if (!IsInDemoMode)
            {
                var cm = await Singleton.Get<ICloudManager>();
                cancelToken.ThrowIfCancellationRequested();
                StateData.Response = await cm.RSR.SendRSRAsync(questionnaire, this.StateData.EarSide.ToCloudEarSide(), this.StateData.Title.Text, this.StateData.Message?.Text);
                cancelToken.ThrowIfCancellationRequested();
                // The request count is synchronized after the send, before the flow is saved.
                await ROSCacheHelper.SynchronizeRsrCount();
                // Only a first send records device ids and saves the flow; retries skip this.
                if (!isRetry && StateData != null)
                {
                    this.StateData.LeftHiIdAsString = cm.CurrentRegistrationInfo.HILeftInfo?.HIIDAsString;
                    this.StateData.RightHiIdAsString = cm.CurrentRegistrationInfo.HIRightInfo?.HIIDAsString;
                    cancelToken.ThrowIfCancellationRequested();
                    this.StateDataManager.SaveFlow(StateData);
                }
            }
            else
            {
                // Demo mode makes no cloud call and only waits.
                await Task.Delay(DoNotShowDemoModeCheckbox);
            }

            // A non-failed state tracks success and moves on to the results page.
            if (StateData.FlowState != RsrFlowState.Failed)
            {
                cancelToken.ThrowIfCancellationRequested();
                Tracker.RSREvent().FittingRequestFinished("Success", "Success", StateData.TrackingSummary.Text);
                await _navigationService.Navigate<ResultsPageViewModel, PageViewModelInitArguments>(CreateNextPageArgs());
            }
            else
            {
                cancelToken.ThrowIfCancellationRequested();
                Tracker.RSREvent().FittingRequestFinished("Fail", StateData.FlowState.ToString(), "Leave");
            }

            return true;
        }

        /// <summary>
        /// Returns false while busy. Otherwise the send is allowed unless the problem includes the
        /// Other flag and the message is null or whitespace. For example, Muffled is always
        /// allowed, while Other with only spaces is not.
        /// </summary>
        bool CanSendToDispenser(RsrPageViewModel<PageViewModelInitArguments> model)
        {
            // single tap at it to execute

            if (this.IsBusy)
            {
                return false;
            }

            return
                !this.StateData.ProblemDefinition.HasFlag(RsrProblemDefinition.Other)
                || (customMessage.TextViewModel.Text != null
                    && !String.IsNullOrWhiteSpace(customMessage.TextViewModel.Text.Text));
        }

        void CustomMessage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            sendToDispenserCommand.RaiseCanExecuteChanged();
        }
    }
}
