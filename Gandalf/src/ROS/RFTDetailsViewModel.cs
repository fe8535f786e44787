/*
 * Builds the detail page for one remote fine-tuning item: Prepare stores the item id, then
 * CreateItems finds the item in RftCache, downloads or fakes its details, and returns the page
 * elements while it sets the title and footer buttons. DownloadRFT syncs the item's status with
 * the cloud list, fetches details when none are cached, saves the cache and reports a New item
 * back to the cloud as NotInstalledOnBoth. A download failure becomes an alert element plus a
 * Retry button that runs CreateItems again, and the run after a failure waits one second first.
 * The Continue button appears only for NotInstalledOnBoth; it starts a new flow state that holds a
 * snapshot of the item and opens the install guide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.ROS.Common;
using Gandalf.ROS.InstallRfx;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Model;
using Resources;

namespace Gandalf.ROS
{
    /// <summary>
    /// Represents the details view model for the ROS RFT.
    /// </summary>
    public class RFTDetailsViewModel : ROSDetailsViewModel<PageViewModelInitArguments>
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RFTDetailsViewModel>();
        /// <summary>
        /// Every failure path in CreateItems sets this to true, and the next CreateItems call
        /// resets it to false and waits one second before it loads.
        /// </summary>
        private volatile bool delayCreateItems = default!;

        /// <summary>
        /// Details currently shown; CreateRFTElements reads DispenserMsg from it through a null
        /// check, so a null value gives an empty message text.
        /// </summary>
        private RFXDataInfo DetailsInfo { get; set; } = default!;

        public RFTDetailsViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
            // The wizard status view is hidden, but it still receives the back button for this
            // page.
            WizardStatusViewModel.ShowView = false;
            WizardStatusViewModel.AddBackButton(this);

            Tracker.NavigationEvent().NavigatedTo(ViewType.ROSRFTDetails);
        }

        public override void Prepare(PageViewModelInitArguments args)
        {
            // Base preparation runs first, then RftId is set; CreateItems later uses RftId to find
            // the item in RftCache and to match cloud records.
            base.Prepare();
            this.RftId = args.RfxId;
        }

        protected override async Task<PageElementViewModel[]> CreateItems()
        {
            // This cached view model is updated throughout: DownloadRFT and CreateDemoModeData
            // write its status and details, and the later steps read them back.
            var rftViewModel = this.RftCache.GetByRftId(this.RftId);
            var cloudManager = await Singleton.Get<ICloudManager>();

            try
            {
                if (delayCreateItems)
                {
                    // This is a bit of a workaround for the RFT request alert - when navigating to this pages
                    // the first time from the alert we would sometimes get the exception alert, so we add a
                    // minor delay to the first load
                    delayCreateItems = false;
                    await Task.Delay(1000);
                }

                if (DemoModeHelper.IsInDemoMode)
                {
                    CreateDemoModeData(rftViewModel);
                }
                else
                {
                    // When the service reports itself unavailable, the footer is emptied and only
                    // the unavailable elements are returned; nothing is downloaded and
                    // delayCreateItems is not set.
                    if (!await cloudManager.Register.IsRemoteOptimizationServiceAvailableAsync())
                    {
                        this.Footer.ButtonList.Clear();
                        return RosStylingHelper.CreateCloudUnavailableElements().ToArray();
                    }

                    await DownloadRFT(rftViewModel, cloudManager);

                    // Read back from the view model and not from DownloadRFT's own assignment, so
                    // details cached on an earlier visit are shown when DownloadRFT skips the
                    // download.
                    DetailsInfo = rftViewModel.DetailsInfo;
                }

                // Installed, invalid and unknown states get an empty title; any other status, for
                // example NotInstalledOnBoth, gets the preparation title.
                switch (rftViewModel.RFXInfo.RFTStatus)
                {
                    case RFTStatus.Unknown:
                    case RFTStatus.InstalledOnlyLeft:
                    case RFTStatus.Invalid:
                    case RFTStatus.InstalledOnlyRight:
                    case RFTStatus.InstalledOnBoth:
                        this.Title.Text = new StringsIds();
                        break;

                    default:
                        this.Title.Text = new StringsIds("RemoteOptimizationRFXInstallationTitlePrepare");
                        break;
                }

                var result = CreateRFTElements(rftViewModel);

                // The linked questionnaire is appended only when the item has a non-blank RSR id.
                if (!string.IsNullOrWhiteSpace(rftViewModel.RFXInfo.RSRId))
                {
                    await DisplayLinkedRSR(rftViewModel, result);
                }

                // The buttons depend on the status that DownloadRFT or CreateDemoModeData has just
                // written.
                DisplayButtons(rftViewModel);

                return result.ToArray();
            }
            catch (Exception e) when (e is NoNetworkException or WebException)
            {
                // NoNetworkException and WebException, including those that DownloadRFT rethrows,
                // always show the no-network message without checking cloud availability.
                logger.Error(e, $"Failed to download RFT/RSR");

                // Makes the next CreateItems run, such as the one started by the Retry button,
                // wait one second first.
                delayCreateItems = true;
                ConfigureButtonsForDownloadError();
                return CreateExceptionItems(new StringsIds("ROSExceptionAlertMessageNoNetwork"));
            }
            catch (TaskCanceledException e)
            {
                // Timeouts, and any other failure below, choose the message from IsCloudAvailable:
                // an unavailable cloud gives the no-network text, otherwise the retrieve-data
                // text.
                logger.Error(e, $"Timed out when downloading RFT/RSR");

                delayCreateItems = true;
                ConfigureButtonsForDownloadError();
                if(!cloudManager.IsCloudAvailable)
                {
                    return CreateExceptionItems(new StringsIds("ROSExceptionAlertMessageNoNetwork"));
                }
                else
                {
                    return CreateExceptionItems(new StringsIds("ROSExceptionAlertMessageRetrieveData"));
                }
            }
            catch (Exception e)
            {
                // Also catches errors raised outside DownloadRFT's own handlers, such as from the
                // availability check, SetRFTStatusAsync or DisplayLinkedRSR.
                logger.Error(e, $"Failed to download RFT/RSR");

                delayCreateItems = true;
                ConfigureButtonsForDownloadError();
                if (!cloudManager.IsCloudAvailable)
                {
                    return CreateExceptionItems(new StringsIds("ROSExceptionAlertMessageNoNetwork"));
                }
                else
                {
                    return CreateExceptionItems(new StringsIds("ROSExceptionAlertMessageRetrieveData"));
                }
            }
        }

        private void ConfigureButtonsForDownloadError()
        {
            // Replaces every footer button with the single Retry button.
            this.Footer.ButtonList.Reload(new[] {CreateRetryButton()});
        }

        private ToolbarButtonViewModel CreateRetryButton()
        {
            var command = new SimplePageButtonCommand(async (vm) =>
            {
                // The loading placeholder replaces the alert while the new CreateItems call runs;
                // its result, either the page or another alert, then replaces the placeholder.
                this.Items.Reload(CreateLoadingItems());
                this.Items.Reload(await this.CreateItems());
            }, _ => true);

            return CreateButton(command, CreateAlternateButtonLabel(new StringsIds("RemoteOptimizationRFXInstallationRetryButtonText")),
                alignment: Alignment.Center);
        }

        private void CreateDemoModeData(HIUpdateItemViewModel viewModel)
        {
            // Demo mode fixes the status at NotInstalledOnBoth, so DisplayButtons always offers
            // Continue, and it stores placeholder details in the cache instead of downloading
            // them.
            viewModel.RFTStatus = RFTStatus.NotInstalledOnBoth;
                    DetailsInfo = new RFXDataInfo
                    {
                        DispenserMsg = Strings.ROSNewRSRResultPageLabelDemoNewSettingsSentDispenserReply,
                        ID = $"Dummy RFT Details ID",
                        Status = RSRStatus.Replied,
                    };
                    viewModel.DetailsInfo = DetailsInfo;
            this.RftCache.Save();
        }

        private List<PageElementViewModel> CreateRFTElements(HIUpdateItemViewModel vm)
        {
            // Shows the view model's received date text, tagged with a UI test id.
            var rosReceivedElement = new ReceivedPageElementViewModel(
                                            text: new StringsIds(UITestIDs.RtfElements, vm.ReceivedDateText),
                                            backgroundColor: SharedThemeManager.LightTheme.Background);

            // The order sets the layout: two spacers, the section header, two spacers, the
            // dispenser message, a spacer, then the received date; DisplayLinkedRSR appends the
            // questionnaire after these.
            var result = new List<PageElementViewModel>
            {
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()), // Spacer

                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()), // Spacer

                // ******* RFT Apply section **********
                MessagePageElementViewModel.CreateHeaderWithText(new StringsIds("ROSRftDetailsTitleNewHearingAidSettings")),

                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()), // Spacer

                MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()), // Spacer to position dispenser message below the section title.

                MessagePageElementViewModel.CreateDefaultWithText(new StringsIds(UITestIDs.DispenserMessage, DetailsInfo?.DispenserMsg)),

                MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()), // Spacer

                rosReceivedElement, // RFT Received

                // ******* RFT Apply section **********
            };

            return result;
        }

        private void DisplayButtons(HIUpdateItemViewModel vm)
        {
            // Stays null, and the footer is cleared, for every status other than
            // NotInstalledOnBoth.
            MvxCommand<string>? action = null;

            if (vm.RFTStatus == RFTStatus.NotInstalledOnBoth)
            {
                action = new MvxCommand<string>(async (s) =>
                {
                    var args = CreateInitArgs(PageViewModelAction.Apply);

                    // Each Continue press starts a new flow state under a fresh Guid, and the same
                    // id goes into the navigation arguments as FlowId.
                    StateData = StateDataManager.StartNew(Guid.NewGuid());
                    StateData.LauncherParent = this;

                    args.FlowId = StateData.Id;
                    // The snapshot is taken when Continue is pressed, so it holds the view model
                    // and the rollback cache as they are at that moment.
                    StateData.InstallData = RftInstallationData.Create(vm);

                    await NavigationService.Navigate<InstallGuideViewModel, PageViewModelInitArguments>(args);
                });
            }

            if (action is not null)
            {
                var continueButton = ButtonViewModelFactory.CreateToolbarButton(string.Empty, new StringsIds("ROSRftDetailsContinueButton"), action, colors: ColorStyles.Light, alignment: Alignment.Center);
                // The label is rebuilt in the alternate style from the text of the label the
                // factory created.
                continueButton.Label = CreateAlternateButtonLabel(continueButton.Label.Text);

                this.Footer.ButtonList.Reload(new[] { continueButton });
            }
            else
            {
                this.Footer.ButtonList.Clear();
            }
        }

        private async Task DownloadRFT(HIUpdateItemViewModel vm, ICloudManager cloudManager)
        {
            try
            {
                // Get the rft dataobject
                var dataItem = (await cloudManager.RFT.GetRFTDataItemsAsync()).FirstOrDefault(x => x.RFTID == this.RftId);

                // A missing cloud record marks the item Invalid and skips the details download.
                if (dataItem is not null)
                {
                    // Locally recorded install or invalid states are kept; any other local status,
                    // such as Unknown, is replaced by the cloud record's status.
                    if (vm.RFTStatus is not (RFTStatus.InstalledOnlyLeft
                                             or RFTStatus.Invalid
                                             or RFTStatus.InstalledOnlyRight
                                             or RFTStatus.InstalledOnBoth))
                        vm.RFTStatus = dataItem.RFTStatus;
                }
                else
                {
                    vm.RFTStatus = RFTStatus.Invalid;
                    return;
                }
            }
            catch (Exception e) when (e is NoNetworkException or WebException or TaskCanceledException)
            {
                // Network and timeout errors propagate so that CreateItems shows its alert and
                // Retry button; any other error here is logged and marks the item Invalid instead.
                throw;
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to GetRFTDataItemsAsync with exception");

                HandleDownloadException(vm);
                return;
            }

            // Download details if not loaded
            if (vm.DetailsInfo is null)
            {
                // The filter lets network and timeout errors reach CreateItems, while other errors
                // mark the item Invalid and return before any status change or cache save.
                try
                {
                    DetailsInfo = await cloudManager.RFT.GetRFTDataAsync(this.RftId);
                }
                catch (Exception e) when (e is not (NoNetworkException or WebException or TaskCanceledException))
                {
                    logger.Error(e, "Failed to GetRFTDataAsync with exception");

                    HandleDownloadException(vm);
                    return;
                }

                // The status from before the New to NotInstalledOnBoth change decides whether the
                // cloud is told afterwards.
                var previousRftStatus = vm.RFTStatus;

                if (vm.RFTStatus == RFTStatus.New)
                {
                    vm.RFTStatus = RFTStatus.NotInstalledOnBoth;
                }

                vm.DetailsInfo = DetailsInfo;
                // The cache is saved before the cloud status call, so if SetRFTStatusAsync throws,
                // the local change stays and CreateItems shows the error alert.
                this.RftCache.Save();

                // We need to update notification badges since we changed the state of the update from New to Unopened
                ROSCacheHelper.UpdateNotificationsCount();

                if (previousRftStatus == RFTStatus.New)
                {
                    // Only a download that moved the item out of New reports NotInstalledOnBoth to
                    // the cloud.
                    await cloudManager.RFT.SetRFTStatusAsync(this.RftId, RFTStatus.NotInstalledOnBoth);
                }
            }
        }

        private static void HandleDownloadException(HIUpdateItemViewModel vm)
        {
            // Both non-network failure paths in DownloadRFT end here.
            vm.RFTStatus = RFTStatus.Invalid;

            // We want to ensure the list of RFTs/RSRs is reloaded so rfts/rsr show up in latest state.
            ROSCacheHelper.UpdateNotificationsCount();
        }

        private async Task DisplayLinkedRSR(HIUpdateItemViewModel vm, List<PageElementViewModel> result)
        {
            // A linked RSR that is not in the cache adds nothing to the page.
            var rsrViewModel = RsrCache.FindLinkedRsr(vm.RFXInfo.RSRId);

            if (rsrViewModel is not null)
            {
                if (!DemoModeHelper.IsInDemoMode)
                {
                    // The questionnaire is fetched only when it is absent or has no questions; in
                    // demo mode the cached value is used as it is, even if null.
                    if (rsrViewModel.Questionnaire is null || rsrViewModel.Questionnaire.Questions is null)
                    {
                        // The left instrument's info is used when present, otherwise the right
                        // one's.
                        var hearingInstrumentInfo = vm.RFXInfo.HiLeft ?? vm.RFXInfo.HiRight;
                        var rsrDetailsInfo = await CloudManager.RSR.GetRSRDetailsAsync(vm.RFXInfo.RSRId,
                            hearingInstrumentInfo.GetCloudHIID(),
                            hearingInstrumentInfo.GetCloudBluetoothAddress(),
                            true);
                        rsrViewModel.Questionnaire = rsrDetailsInfo.Questionnaire;
                        // Saving keeps the fetched questionnaire for later visits.
                        RsrCache.Save();
                    }
                }
                // Questionnaire elements are appended after the RFT elements in the same list.
                RosStylingHelper.AddQuestionnaireElements(rsrViewModel.Questionnaire, rsrViewModel.RsrData.ReceivedDate, result);
            }
        }

        private PageViewModelInitArguments CreateInitArgs(PageViewModelAction action)
        {
            return new PageViewModelInitArguments
            {
                RfxId = this.RftId,
                ItemType = HIUpdateItemType.RFT,
                InstallAction = action
            };
        }
    }
}
