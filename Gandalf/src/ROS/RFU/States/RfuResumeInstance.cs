/*
 * Drives the screens and actions of a state machine that resumes an interrupted RFU installation
 * for a single hearing instrument. SetupAsync reads the current package from the flow data and
 * asks RfuFlowManager for the worst firmware mode across all paired instruments. It then sets
 * RebootNeeded and InNormalMode and raises "InitCompleted" on Model. Each Setup...Display method
 * clears the buttons and reloads the page from a matching Create...Elements iterator. Buttons and
 * the cancel dialog send named events back through Model.Evaluate. Side, SideLabel, PairedHiCount
 * and Package are filled in by SetupAsync and read by the later page builders and by
 * ReportFailureAsync, so SetupAsync has to run before them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Cloud;
using CyveZo.App.Cloud.Extensions;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Common.Statemachine.Model;
using CyveZo.App.Common.Statemachine.Runtime;
using CyveZo.App.Model;
using CyveZo.App.Model.FirmwareUpdate;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace Gandalf.ROS.RFU.States
{
    /// <summary>
    /// State instance bound to one RFU flow, one page view model and the state machine that
    /// receives its events; all three are required and fixed for its lifetime.
    /// </summary>
    public sealed class RfuResumeInstance : AbstractRfuResumeInstance
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RfuResumeInstance>();

        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Built once when the class is first used and shared by every instance; paragraph captions
        /// on all pages use this centred style.
        /// </summary>
        private static readonly FontStyle CenteredCaptionHeader = CreateCenteredCaptionHeader();
        private static readonly PelnoDor HeaderSpaceBackgroundColor = RosStylingHelper.MessageTitleBackgroundColor;

        /// <summary>
        /// Height of the plain header spacers, and of the divider that separates the two message
        /// blocks on the failure pages.
        /// </summary>
        private const float HeaderSpaceHeight = 8f;

        /// <summary>
        /// Throws ArgumentNullException for any null argument before assigning anything; the
        /// navigation service is resolved from the IoC container once, here, rather than on each
        /// navigation.
        /// </summary>
        public RfuResumeInstance(StateMachine<AbstractRfuResumeInstance> model, AbstractRfuPageViewModel viewModel, RfuFlow stateData)
        {
            if (stateData == null)
                throw new ArgumentNullException(nameof(stateData));
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            FlowData = stateData;
            ViewModel = viewModel;
            Model = model;
        }

        /// <summary>
        /// The new modifier hides the base members with the same names, so code holding this object
        /// typed as AbstractRfuResumeInstance reads the base properties, not these.
        /// </summary>
        public new StateMachine<AbstractRfuResumeInstance> Model { get; private set; }
        public new AbstractRfuPageViewModel ViewModel { get; private set; }
        public new RfuFlow FlowData { get; private set; }

        private string SideLabel { get; set; }
        private Earside Side { get; set; }
        /// <summary>
        /// Resolved on every access, so it always reflects whatever live hearing system the model
        /// holds at that moment.
        /// </summary>
        private IHearingSystem HearingSystem => Mvx.IoCProvider.GetSingleton<IHearingModel>().LiveHearingSystem;
        private IHearingInstrument HearingInstrument { get; set; }
        private int PairedHiCount { get; set; }

        /// <summary>
        /// Resolved from the container on each access rather than cached.
        /// </summary>
        private ITracker _tracker => Mvx.IoCProvider.Resolve<ITracker>();

        /// <summary>
        /// Only the side being updated is mapped through GetErrorState; the other side uses
        /// GetSuccessState. For example, with Side Left and both instruments Connected, this gives
        /// Connected for the left and Paired for the right.
        /// </summary>
        private HearingInstrumentState LeftErrorState => Side == Earside.Left ? GetErrorState(HearingSystem.Left) : GetSuccessState(HearingSystem.Left);
        private HearingInstrumentState RightErrorState => Side == Earside.Right ? GetErrorState(HearingSystem.Right) : GetSuccessState(HearingSystem.Right);
        /// <summary>
        /// Both success properties ignore Side and map each instrument the same way.
        /// </summary>
        private HearingInstrumentState LeftSuccessState => GetSuccessState(HearingSystem.Left);
        private HearingInstrumentState RightSuccessState => GetSuccessState(HearingSystem.Right);


        private RemoteFirmwareUpdateInfo Package { get; set; }

        /// <summary>
        /// Shows a waiting page first, then resolves the package, the side and the reboot flags,
        /// and raises "InitCompleted" only after those values are set.
        /// </summary>
        public override async Task SetupAsync()
        {
            // Counted once here. Every later wording choice treats a count below 2 (0 or 1) as the
            // single-instrument case.
            PairedHiCount = HearingSystem.GetPairedHearingInstruments().Count;

            // The footer is emptied before the spinner page appears, so no earlier button can fire
            // events while the async work below runs.
            ViewModel.Footer.ButtonList.Clear();
            ViewModel.PageElements.Reload(CreateSetupElements());
            // Package is dereferenced straight away below, so the flow must hold a current value
            // at this point.
            Package = FlowData.GetCurrentValue();

            var hiId = Package.HearingInstrument.HIID;
            // FirstOrDefault leaves HearingInstrument null when no paired instrument has a
            // matching HIID.
            HearingInstrument = HearingSystem.GetPairedHearingInstruments().FirstOrDefault(x => x.Info.HIID.CompareTo(hiId) == 0);
            // The mode is the worst one across all paired instruments, not only the one being
            // updated.
            var higherHiMode = await Mvx.IoCProvider.GetSingleton<RfuFlowManager>().GetWorstHiModeForPairedHearingInstruments();
            logger.Trace("GetFirmwareUpdateHIModeAsync returned {0} for {1} hi ({1})", higherHiMode, Package.HearingInstrument.EarSide, hiId);
            // Lower-cased because it is inserted into sentence text by
            // CreateFailedNotWorkingElements.
            SideLabel = ((Package.HearingInstrument.EarSide == Earside.Left) ? Resources.Strings.ROSNewRSRDefineEarsideLabelLeft : Resources.Strings.ROSNewRSRDefineEarsideLabelRight).ToLower();
            Side = Package.HearingInstrument.EarSide;

            // After setup the two flags are always opposites: a Normal mode means no reboot is
            // needed, and any other mode means a reboot is needed.
            RebootNeeded = higherHiMode != FirmwareUpdateManagerHIMode.Normal;
            InNormalMode = higherHiMode == FirmwareUpdateManagerHIMode.Normal;
            logger.Trace("Init completed. Reboot needed: {0}", RebootNeeded);
            Model.Evaluate(this, "InitCompleted", true);
        }

        public override void SetupCancellingDisplay()
        {
            DisplayCancelDialog();
        }

        public override void SetupIntroDisplay()
        {
            ClearButtons();
            // A click raises "Resume" on the state machine.
            ViewModel.Footer.AddButton(CreateCenteredActionButton(new StringsIds("RemoteOptimizationRFXInstallationRetryButtonText"), "Resume"));
            ViewModel.Buttons.Add(CreateCancelButton());
            ViewModel.Reload(CreateIntroElements());
        }

        public override void SetupRebootNeededDisplay()
        {
            ClearButtons();
            // A click raises "ContinueWaitForReboot".
            ViewModel.Footer.AddButton(CreateCenteredActionButton(new StringsIds("EntryflowButtonContinue"), "ContinueWaitForReboot"));
            ViewModel.Buttons.Add(CreateCancelButton());
            ViewModel.Reload(CreateRebootNeededElements());
        }

        /// <summary>
        /// Launcher is set to this page's view model before navigating; the preflight page receives
        /// only the flow id. Because the method is async void, the caller cannot await the
        /// navigation.
        /// </summary>
        public override async void DisplayResumeInstallation()
        {
            FlowData.Launcher = ViewModel;
            await _navigationService.Navigate<RfuPreflightViewModel, PageViewModelInitArguments>(new PageViewModelInitArguments { FlowId = FlowData.Id });
        }

        public override void SetupCancellingRebootDisplay()
        {
            DisplayCancelDialog();
        }

        public override void SetupWaitingForRebootDisplay()
        {
            ClearButtons();
            ViewModel.Reload(CreateWaitingForRebootElements());
        }

        /// <summary>
        /// Polls the worst paired-instrument mode until it is no longer Outdated or 60 seconds
        /// pass, then records the outcome and raises "WaitingForRebootCompleted".
        /// </summary>
        public override async Task HandleWaitForRebootAsync()
        {
            //little delay to give ha time to get off power
            await Task.Delay(200);
            // The stopwatch starts after the 200 ms delay above, so the 60 second limit counts
            // from then.
            var timeOut = TimeSpan.FromSeconds(60);
            var watch = new Stopwatch();
            watch.Start();
            // Seeded with Outdated so the loop body runs at least once.
            FirmwareUpdateManagerHIMode higherHiMode = FirmwareUpdateManagerHIMode.Outdated;
            var rfuFlowMgr = Mvx.IoCProvider.GetSingleton<RfuFlowManager>();
            // There is no pause between queries; each pass just awaits the next query. For
            // example, a Normal result at 12 s ends the loop with RebootFailed false and
            // InNormalMode true. If the mode is still Outdated at 60 s, RebootFailed becomes true.
            while ((higherHiMode == FirmwareUpdateManagerHIMode.Outdated) && (timeOut > watch.Elapsed))
                higherHiMode = await rfuFlowMgr.GetWorstHiModeForPairedHearingInstruments();
            RebootFailed = higherHiMode == FirmwareUpdateManagerHIMode.Outdated;
            // A mode that is neither Outdated nor Normal leaves both RebootFailed and InNormalMode
            // false.
            InNormalMode = higherHiMode == FirmwareUpdateManagerHIMode.Normal;
            Model.Evaluate(this, "WaitingForRebootCompleted", true);
        }

        public override void SetupRebootCompletedDisplay()
        {
            ClearButtons();
            ViewModel.Reload(CreateRebootCompletedElements());
        }

        public override async Task HandleRebootCompletedAsync()
        {
            // Keeps the reboot-completed page on screen for 4 seconds before the state machine
            // moves on.
            await Task.Delay(4000);
            Model.Evaluate(this, "HandlingRebootCompleted", true);
        }

        public override void SetupCancellingWaitingForRebootDisplay()
        {
            //nothing todo
        }

        public override void SetupFailedNotWorkingDisplay()
        {
            ClearButtons();

            // The close-recovery button is created by the view model itself rather than by this
            // class, unlike the other footer buttons.
            ViewModel.Footer.AddButton(ViewModel.CreateCloseRecoveryButton(ViewModel));
            ViewModel.Reload(CreateFailedNotWorkingElements());
        }

        /// <summary>
        /// Sends a PostInstallationFailed status for a single-side update of the package's
        /// instrument. Any exception, including one from reading Package, is logged and swallowed,
        /// so the caller always continues.
        /// </summary>
        public override async Task ReportFailureAsync()
        {
            logger.Trace("Reporting failure to cloud…");
            try
            {
                var status = new RemoteFirmwareUpdateDataModel
                {
                    RFUID = FlowData.RfuId,
                    Status = RFUStatus.PostInstallationFailed,
                    RFUType = RemotePackageDataTypeRFU.SingleSideUpdate,
                    HearingInstrument = Package.HearingInstrument.ToHIDataModel()
                };
                // When RFU installation is simulated, the status is built but never sent to the
                // cloud.
                if (!RfuInstallation.SimulateRfuInstallation)
                {
                    var cloudManager = await Singleton.Get<ICloudManager>();
                    await cloudManager.RFU.UpdateRfuStatusAsync(status, false);
                }
            }
            catch (Exception ex)
            {
                //ignore but log it
                logger.Error(ex, "Failed RFU recovery could not report failure to cloud");
            }
        }

        /// <summary>
        /// Removes this flow from the persisted RFU cache.
        /// </summary>
        public override void Cleanup()
        {
            //remove cached 
            logger.Trace("Cleaning up RFU cache…");
            // The cache is saved only when Remove actually found the flow, so running cleanup
            // again, or for a flow that was never cached, writes nothing.
            if (ROSCacheHelper.RfuCache.Items.Remove(FlowData))
            {
                logger.Trace("Saving cleaned-up RFU cache…");
                ROSCacheHelper.RfuCache.Save();
            }
            logger.Trace("RFU cache clean-up done");
        }
        public override void SetupFailedWithWorkingHIsDisplay()
        {
            ClearButtons();

            ViewModel.Footer.AddButton(ViewModel.CreateCloseRecoveryButton(ViewModel));
            ViewModel.Reload(CreateFailedWithWorkingHIsElements());
        }

        /// <summary>
        /// Waiting page shown while SetupAsync runs. Both sides are drawn as Connected whatever
        /// their real state, because Side is not known yet.
        /// </summary>
        private IEnumerable<PageElementViewModel> CreateSetupElements()
        {
            foreach (var header in CreateTitleElement(new StringsIds("RFUInstallationResumeTitle")))
                yield return header;
            yield return CreateSpace(HeaderSpaceBackgroundColor, 40);
            yield return CreateConnectionView(false, HearingInstrumentState.Connected, HearingInstrumentState.Connected);
            yield return CreateSpace(HeaderSpaceBackgroundColor, 16);
            yield return new ParagraphPageElementViewModel(new StringsIds("RemoteOptimizationRFXInstallationLabelInstallUpdatePleaseWait"), CenteredCaptionHeader) { BackgroundColor = HeaderSpaceBackgroundColor };
            yield return CreateSpace(HeaderSpaceBackgroundColor, 16);
            yield return CreateSpinner();
        }

        private IEnumerable<PageElementViewModel> CreateIntroElements()
        {
            // The body text depends on the side: Left gets the generic retry body and any other
            // side gets the right-side variant.
            foreach (var header in CreateTitleElement(new StringsIds("RFUInstallationResumeTitle"),
                Side == Earside.Left ? new StringsIds("RFUInstallationResumeRetryBody") : new StringsIds("RFUInstallationResumeRetryBodyRightHI")))
                yield return header;
            // Errors are hidden here (showError false), but the updated side still gets its
            // error-mapped state and colour.
            yield return CreateConnectionView(false, LeftErrorState, RightErrorState);
            yield return CreateSpace(HeaderSpaceBackgroundColor, 16);
            yield return new ParagraphPageElementViewModel(new StringsIds("RFUInstallationResumeRetryHeader"), CenteredCaptionHeader) { BackgroundColor = HeaderSpaceBackgroundColor };
            yield return CreateSpace(HeaderSpaceBackgroundColor, 16);
        }

        private IEnumerable<PageElementViewModel> CreateRebootNeededElements()
        {
            // Wording follows the paired count. For example, one paired instrument selects the
            // "Single" message and caption, while two select the plural ones.
            var message = PairedHiCount < 2 ? new StringsIds("RFUInstallationResumeRestartHearingAidSingle") : new StringsIds("RFUInstallationResumeRestartHearingAids");
            var captionText = PairedHiCount < 2 ? new StringsIds("RFUInstallationResumeLabelRestartHaSingle") : new StringsIds("RFUInstallationResumeLabelRestartHA");
            foreach (var header in CreateTitleElement(new StringsIds("RFUInstallationResumeTitle"), message))
                yield return header;
            // The reboot animation replaces the connection view on this page.
            yield return new RebootAnimationPageElementViewModel();
            yield return CreateSpace(HeaderSpaceBackgroundColor, 16);
            yield return new ParagraphPageElementViewModel(captionText, CenteredCaptionHeader) { BackgroundColor = HeaderSpaceBackgroundColor };
            yield return CreateSpace(HeaderSpaceBackgroundColor, 16);
        }
        private IEnumerable<PageElementViewModel> CreateFailedNotWorkingElements()
        {
            // SideLabel is formatted into the failure text, so this page depends on SetupAsync
            // having set it.
            var message1 = new StringsIds("RFUInstallationFailedText2").Format(SideLabel);
            var title2 = new StringsIds("RFUUltimateErrorContactHCPLabel");
            var message2 = new StringsIds("RFUInstructionsHCPContact");


            yield return CreateHeaderSpace();
            yield return MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("RFUInstallationFailedTitle"));
            yield return MessagePageElementViewModel.CreateHeaderMessageWithText(message1);
            // The error icon is shown in the centre, and the updated side shows its error-mapped
            // state.
            yield return CreateConnectionView(true, LeftErrorState, RightErrorState);
            yield return new DividerPageElementViewModel { Height = HeaderSpaceHeight, BackgroundColor = SharedThemeManager.LightTheme.Background, IndentationLevel = -1 };
            yield return CreateHeaderSpace();
            yield return MessagePageElementViewModel.CreateCaptionHeaderWithText(title2);
            yield return MessagePageElementViewModel.CreateHeaderMessageWithText(message2);
        }

        private IEnumerable<PageElementViewModel> CreateFailedWithWorkingHIsElements()
        {
            var message1 = new StringsIds("RFUInstallationResumeUnsuccessfulBody1");
            // Both the title and the body switch to single-instrument wording when fewer than 2
            // instruments are paired.
            var title2 = PairedHiCount < 2 ? new StringsIds("RFUInstructionsFailureStillWorkingHeaderSingle") : new StringsIds("RFUInstructionsFailureStillWorkingHeader");
            var message2 = PairedHiCount < 2 ? new StringsIds("RFUInstructionsFailureOutOfSyncStillWorkingTextSingleHA") : new StringsIds("RFUInstructionsFailureOutOfSyncStillWorkingText");


            yield return CreateHeaderSpace();
            yield return MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("RFUInstallationFailedSubtitle"));
            yield return MessagePageElementViewModel.CreateHeaderMessageWithText(message1);
            // Both sides use success states here, while the centre error icon is still shown
            // because showError is true.
            yield return CreateConnectionView(true, LeftSuccessState, RightSuccessState);
            yield return new DividerPageElementViewModel { Height = HeaderSpaceHeight, BackgroundColor = SharedThemeManager.LightTheme.Background, IndentationLevel = -1 };
            yield return CreateHeaderSpace();
            yield return MessagePageElementViewModel.CreateCaptionHeaderWithText(title2);
            yield return MessagePageElementViewModel.CreateHeaderMessageWithText(message2);
        }

        /// <summary>
        /// Waiting page shown during HandleWaitForRebootAsync; it has no buttons, because the Setup
        /// method clears them.
        /// </summary>
        private IEnumerable<PageElementViewModel> CreateWaitingForRebootElements()
        {
            var message = PairedHiCount < 2 ? new StringsIds("RFUInstallationResumeTextWaitingSingle") : new StringsIds("RFUInstallationResumeTextWaiting");
            var captionText = PairedHiCount < 2 ? new StringsIds("GCConnecting3BHeaderSingle") : new StringsIds("GCConnecting3BHeader");
            foreach (var header in CreateTitleElement(new StringsIds("RFUInstallationResumeTitle"), message))
                yield return header;
            yield return CreateWaitingForRebootCardElement();
            yield return CreateSpace(HeaderSpaceBackgroundColor, 16);
            yield return new ParagraphPageElementViewModel(captionText, CenteredCaptionHeader) { BackgroundColor = HeaderSpaceBackgroundColor };
            yield return CreateSpace(HeaderSpaceBackgroundColor, 16);
            yield return CreateSpinner();
        }

        /// <summary>
        /// Page shown while HandleRebootCompletedAsync waits, with the found-card image and a
        /// spinner.
        /// </summary>
        private IEnumerable<PageElementViewModel> CreateRebootCompletedElements()
        {
            var captionText = PairedHiCount < 2 ? new StringsIds("RFUInstallationResumeLabelHAIFoundSingle") : new StringsIds("RFUInstallationResumeLabelHAIFound");
            foreach (var header in CreateTitleElement(new StringsIds("RFUInstallationResumeTitle")))
                yield return header;
            yield return CreateSpace(HeaderSpaceBackgroundColor, 40);
            yield return CreateRebootCompletedCardElement();
            yield return CreateSpace(HeaderSpaceBackgroundColor, 16);
            yield return new ParagraphPageElementViewModel(captionText, CenteredCaptionHeader) { BackgroundColor = HeaderSpaceBackgroundColor };
            yield return CreateSpace(HeaderSpaceBackgroundColor, 16);
            yield return CreateSpinner();
        }

        /// <summary>
        /// Always yields a header space, then the title, then the subtitle only when it is non-null
        /// and its text is not blank, then a closing header space.
        /// </summary>
        private IEnumerable<PageElementViewModel> CreateTitleElement(StringsIds title, StringsIds subTitle = null)
        {
            yield return CreateHeaderSpace();
            yield return MessagePageElementViewModel.CreateCaptionHeaderWithText(title);
            if (subTitle != null && !string.IsNullOrWhiteSpace(subTitle.Text))
                yield return MessagePageElementViewModel.CreateHeaderMessageWithText(subTitle);
            yield return CreateHeaderSpace();
        }

        /// <summary>
        /// Spacing is done with dividers whose height sets the vertical gap, so each page's layout
        /// is a flat list of elements.
        /// </summary>
        private static PageElementViewModel CreateSpace(PelnoDor background, float height)
        {
            return
                new DividerPageElementViewModel
                {
                    BackgroundColor = background,
                    Height = height,
                    IndentationLevel = -1
                };
        }

        private static PageElementViewModel CreateHeaderSpace()
        {
            // Uses the shared header background colour and HeaderSpaceHeight.
            return CreateSpace(HeaderSpaceBackgroundColor, HeaderSpaceHeight);
        }

        private static PageElementViewModel CreateSpinner()
        {
            return new AnimatedSpinnerPageElementViewModel();
        }

        private ToolbarButtonViewModel CreateCenteredActionButton(StringsIds text, string eventName)
        {
            var label = new LabelViewModel
            {
                Text = text,
                FontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveRight,
            };
            // The command can always execute; each click raises the given event name on the state
            // machine.
            var buttonClick = new SimplePageButtonCommand(obj => Model.Evaluate(this, eventName, true), arg => true);
            return new ToolbarButtonViewModel { ButtonType = ToolbarButtonType.Standard, Click = buttonClick, HorizontalAlignment = Alignment.Center, Label = label };
        }

        private ToolbarButtonViewModel CreateCancelButton()
        {
            // Cancel only requests cancellation; the confirm dialog shown by the cancelling states
            // decides whether to raise "Cancel" or "AbortCancel".
            var buttonClick = new SimplePageButtonCommand(obj =>
            {
                Model.Evaluate(this, "RequestCancel", true);
            }, arg => true);
            var icon = new IconViewModel { IconName = "icon_close_m", NormalColor = SharedThemeManager.LightTheme.Element };
            return new ToolbarButtonViewModel { ButtonType = ToolbarButtonType.Cancel, Click = buttonClick, Icon = icon };
        }
        /// <summary>
        /// Clears both the toolbar buttons and the footer buttons so the next page starts with no
        /// stale actions.
        /// </summary>
        private void ClearButtons()
        {
            ViewModel.Buttons.Clear();
            ViewModel.Footer.ButtonList.Clear();
        }

        /// <summary>
        /// HideErrors is the inverse of showError, and only with showError true is the centre icon
        /// replaced by the error icon. Each side gets a state plus the colour from
        /// ColorForConnectionState.
        /// </summary>
        private ConnectionProgressViewModel CreateConnectionView(bool showError, HearingInstrumentState leftState,
            HearingInstrumentState rightState)
        {
            var element = new ConnectionProgressViewModel(true, false) { HideErrors = !showError };
            var connectionStatus = element.ConnectionStatus;
            if (showError)
                UpdateCenterIcon(element, CreateErrorIcon());

            element.UpdateDisplay(HearingInstrumentSide.Left, leftState, ColorForConnectionState(leftState));
            element.UpdateDisplay(HearingInstrumentSide.Right, rightState, ColorForConnectionState(rightState));
            return element;
        }

        /// <summary>
        /// Paired gets no colour override (null); every other state gets the theme's alert colour,
        /// for example Disconnected.
        /// </summary>
        private PelnoDor? ColorForConnectionState(HearingInstrumentState state)
        {
            if (state == HearingInstrumentState.Paired)
                return null;
            return SharedThemeManager.LightTheme.Alert;
        }

        /// <summary>
        /// Marks the status as a success with its check mark enabled, then puts the given icon in
        /// the check mark slot; that is how the error icon is shown in the centre.
        /// </summary>
        private void UpdateCenterIcon(ConnectionProgressViewModel element, IconViewModel icon)
        {
            element.ConnectionStatus.EnableCheckMark = true;
            element.ConnectionStatus.Success = true;
            element.ConnectionStatus.CheckMark = icon;
        }

        private static IconViewModel CreateErrorIcon()
        {
            return new IconViewModel { IconName = "con_middle_fail", NormalColor = SharedThemeManager.LightTheme.Alert };
        }

        private PageElementViewModel CreateWaitingForRebootCardElement()
        {
            return new CardImagePageElementViewModel { Image = new IconViewModel { IconName = "atrusted_animation00", NormalColor = PelnoDor.Empty } };
        }


        private PageElementViewModel CreateRebootCompletedCardElement()
        {
            return new CardImagePageElementViewModel { Image = new IconViewModel { IconName = "pairing_found01", NormalColor = PelnoDor.Empty } };
        }

        /// <summary>
        /// Reduces any state to three values: Disconnected and Paired are kept, and every other
        /// state becomes Connected.
        /// </summary>
        private HearingInstrumentState GetErrorState(IHearingInstrument hi)
        {
            switch (hi.State)
            {
                case HearingInstrumentState.Disconnected:
                    return HearingInstrumentState.Disconnected;
                case HearingInstrumentState.Paired:
                    return HearingInstrumentState.Paired;
                default:
                    return HearingInstrumentState.Connected;
            }
        }

        /// <summary>
        /// Reduces any state to two values: Disconnected is kept, and every other state becomes
        /// Paired.
        /// </summary>
        private HearingInstrumentState GetSuccessState(IHearingInstrument hi)
        {
            if (hi.State == HearingInstrumentState.Disconnected)
                return HearingInstrumentState.Disconnected;
            return HearingInstrumentState.Paired;
        }

        /// <summary>
        /// Asks whether to leave the recovery. The buttons set a captured flag, and the completion
        /// handler reads it to raise "Cancel" or "AbortCancel".
        /// </summary>
        private void DisplayCancelDialog()
        {
            // Starts false, so the handler raises "AbortCancel" unless the leave button's command
            // ran first.
            var abortRecovery = false;

            void FinishingHandler(DialogViewModel dlg)
            {
                if (abortRecovery)
                    Model.Evaluate(this, "Cancel", true);
                else
                    Model.Evaluate(this, "AbortCancel", true);
            }

            var okButton = new MvxCommand(() =>
            {
                abortRecovery = true;
                // The tracking event is recorded only when the user chooses to leave.
                _tracker.RFUEvent().FirmwareUpdateInstalled("ResumeInstallation", "Leave", "NoFail");
            });
            var cancelButton = new MvxCommand(() =>
            {
                abortRecovery = false;
            });

            var buttons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("RemoteOptimizationRFXInstallationLabelCloseAfterInstall"), okButton),
                DialogViewModelInitArguments.CreateBoldButton(new StringsIds("RFUInstallationResumeCloseNotificationLabelDontClose"), cancelButton)
            };

            // Here Right selects the right-side body and any other side gets the generic one, the
            // reverse test order of CreateIntroElements.
            DialogViewModel.ShowDialog(new StringsIds("RFUInstallationResumeCloseNotificationHeader"), Side == Earside.Right ? new StringsIds("RFUInstallationResumeRetryBodyRightHI") : new StringsIds("RFUInstallationResumeRetryBody"), buttons, completionHandler: FinishingHandler, uitestid: UITestIDs.DialogBoxHiInstallationRetry);
        }

        /// <summary>
        /// Starts from the theme's left-aligned caption style and centres it; it is run once to
        /// initialise CenteredCaptionHeader.
        /// </summary>
        private static FontStyle CreateCenteredCaptionHeader()
        {
            FontStyle captionHeader = SharedThemeManager.LightTheme.FontStyles.CaptionHeaderLeft;
            captionHeader.HorizontalAlignment = Alignment.Center;

            return captionHeader;
        }
    }
}
