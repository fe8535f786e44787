/*
 * Runs a sequence of checks before a hearing instrument update (Bluetooth, instrument connection,
 * audio streaming, phone battery and instrument battery) and turns the outcome into page content,
 * footer buttons and a success or cancel callback. Refresh runs the checks in a fixed order with
 * short delays and stops at the first failure, so the later nullable flags stay null. Its finally
 * block calls OnOkStateChanged, which runs SetErrorItems. That step either invokes the success
 * handler or rebuilds the caller's pageElements collection and footer with the first failing
 * check's header, image, text and a Retry button. The BLE manager and battery service events also
 * update the Bluetooth and phone battery flags between refreshes. In demo mode each check reads
 * its value from a ReadyCheckListDemoModeResults object instead of the devices.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.App.BLE;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.FirmwareUpdate;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using GNOrientation = Gandalf.ViewModels.GNOrientation;
using Gandalf.Services;
using Microsoft.Maui.Devices;
using RadioButtonState = Gandalf.ConnectionProgress.RadioButtonElementViewModel.RadioButtonState;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.ViewModels
{
    /// <summary>
    /// Works directly on the footer and page element collection passed in by the caller, so every
    /// Reload, AddButton and Remove here changes what the caller's page shows.
    /// </summary>
    public class ReadyCheckListViewModel : MvxViewModel
    {
        #region logger

        private static readonly ILogger logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<ReadyCheckListViewModel>();

        #endregion

        private PelnoDor titleBackgroundColor;
        private readonly Action cancellationHandler;
        private readonly Action successHandler;
        private readonly ObservableCollection<PageElementViewModel> pageElements;
        private IconViewModel errorImage;
        private LabelViewModel errorBody;
        private LabelViewModel errorHeader;
        private bool? isBluetoothOK;
        private bool? isHIBatteryOK;
        private bool? isMobileBatteryOK;
        private bool? isStreamingOK;
        private bool isDisposed;
        private FooterViewModel footer;
        private bool? isConnectionOK;
        private IBLEManager bleManager;
        private IHearingModel hearingModel;
        /// <summary>
        /// Per-check values used when hearingModel.DemoMode is set; the constructor makes sure this
        /// is never null.
        /// </summary>
        private ReadyCheckListDemoModeResults demoModeResults;
        private FontStyle TitleFonstyle = SharedThemeManager.LightTheme.FontStyles.Title;
        private FontStyle BodyFonstyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonInactive;
        private IBatteryStatusService batteryStatusService = Mvx.IoCProvider.GetSingleton<IBatteryStatusService>();

        /// <summary>
        /// Threshold in percent, compared with the integer charge percent: 25 passes, 24 fails
        /// unless the phone reports Charging.
        /// </summary>
        public const float MinimumMobileDeviceBatteryLevel = 25f;
        /// <summary>
        /// Milliseconds awaited between the individual steps of Refresh.
        /// </summary>
        private const int RefreshIntervalDelay = 50;
        private const string DebugPrefix = "#### ReadyCheckListViewModel: ";

        /// <summary>
        /// Overload without demo results; it passes null, which the main constructor replaces with
        /// a default ReadyCheckListDemoModeResults.
        /// </summary>
        public ReadyCheckListViewModel(
            FooterViewModel footer,
            Action successHandler,
            ObservableCollection<PageElementViewModel> pageElements,
            Action cancellationHandler = null)
            : this(footer, successHandler, pageElements, null, cancellationHandler)
        {
        }

        public ReadyCheckListViewModel(
            FooterViewModel footer,
            Action successHandler,
            ObservableCollection<PageElementViewModel> pageElements,
            ReadyCheckListDemoModeResults demoModeResults,
            Action cancellationHandler)
        {
            this.cancellationHandler = cancellationHandler;
            this.successHandler = successHandler;
            this.pageElements = pageElements;
            this.footer = footer;
            // Substituting a default object lets the Update methods read demo values without null
            // checks.
            this.demoModeResults = demoModeResults ?? new ReadyCheckListDemoModeResults();

            this.bleManager = Mvx.IoCProvider.GetSingleton<IBLEManager>();
            // The handlers are subscribed here and again in AttachEventHandlers, which detaches
            // first, so each event keeps a single subscription after the view appears.
            this.bleManager.OnStateChanged += OnBLEStateChanged;
            this.hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();

            batteryStatusService.BatteryChanged += BatteryStatusService_BatteryChanged;
            this.TitleBackgroundColor = SharedThemeManager.LightTheme.BackgroundDialog;

            this.ErrorImage = new IconViewModel { NormalColor = SharedThemeManager.LightTheme.Element };
            this.ErrorHeader = new LabelViewModel { FontStyle = TitleFonstyle };
            this.HeaderInformation = MessagePageElementViewModel.CreateHeaderWithText(new Classes.StringsIds("RemoteOptimizationRFXInstallationLabelInstallUpdatePleaseWait"));            
            this.ErrorBody = new LabelViewModel { FontStyle = BodyFonstyle };
            // The button is created with an empty command, so pressing it does nothing inside this
            // view model.
            this.ErrorTurnOnBluetoothButton = ButtonViewModelFactory.CreateButton(string.Empty, new Classes.StringsIds("BluetoothEnableButtonText"), new MvxCommand(() => { }), ColorStyles.Light);
            this.ErrorTurnOnBluetoothButton.ShowBorder = true;
        }

        public event EventHandler OkStateChanged;

        /// <summary>
        /// SetErrorItems runs before the event is raised, so subscribers always see error texts,
        /// page elements and footer buttons that match the current flags.
        /// </summary>
        private void OnOkStateChanged()
        {
            // make sure error messages are up to date before any events are called
            SetErrorItems();
            OkStateChanged.Raise(this, EventArgs.Empty);
        }

        public MessagePageElementViewModel HeaderInformation { get; set; }
        public IconViewModel ErrorImage
        {
            get { return this.errorImage; }
            set
            {
                this.errorImage = value;
                this.RaisePropertyChanged(() => this.ErrorImage);
            }
        }
        public LabelViewModel ErrorBody
        {
            get { return this.errorBody; }
            set
            {
                this.errorBody = value;
                this.RaisePropertyChanged(() => this.ErrorBody);
            }
        }
        public LabelViewModel ErrorHeader
        {
            get { return this.errorHeader; }
            set
            {
                this.errorHeader = value;
                this.RaisePropertyChanged(() => this.ErrorHeader);
            }
        }
        public ButtonViewModel ErrorTurnOnBluetoothButton { get; private set; }

        /// <summary>
        /// Indicates if Bluetooth is functioning properly.
        /// </summary>
        public bool? IsBluetoothOK
        {
            get { return isBluetoothOK; }
            private set
            {
                isBluetoothOK = value;
                this.RaisePropertyChanged(() => this.IsBluetoothOK);
            }
        }

        /// <summary>
        /// Indicates if no HI is currently streaming audio.
        /// </summary>
        public bool? IsStreamingOK
        {
            get { return isStreamingOK; }
            private set
            {
                isStreamingOK = value;
                this.RaisePropertyChanged(() => this.IsStreamingOK);
            }
        }

        /// <summary>
        /// Indicates if the Hearing Aids have enough battery available.
        /// </summary>
        public bool? IsHIBatteryOK
        {
            get { return isHIBatteryOK; }
            private set
            {
                isHIBatteryOK = value;
                this.RaisePropertyChanged(() => this.IsHIBatteryOK);
            }
        }

        /// <summary>
        /// Indicates if the Mobile has enough battery available.
        /// </summary>
        public bool? IsMobileBatteryOK
        {
            get { return isMobileBatteryOK; }
            private set
            {
                isMobileBatteryOK = value;
                this.RaisePropertyChanged(() => this.IsMobileBatteryOK);
            }
        }

        /// <summary>
        /// Indicates if the Hearing Aids are connected.
        /// </summary>
        public bool? IsConnectionOK
        {
            get { return isConnectionOK; }
            private set
            {
                isConnectionOK = value;
                this.RaisePropertyChanged(() => this.IsConnectionOK);
            }
        }

        /// <summary>
        /// Indicates a HI reconnect is needed.
        /// </summary>
        public bool IsReconnectNeeded
        {
            get;
            private set;
        }


        /// <summary>
        /// Indicates if the view model should show the reconnect dialog
        /// when a HI reconnect is needed.
        /// </summary>
        public bool AutoShowReconnectDialog { get; set; }

        /// <summary>
        /// Indicates if all properties are ready.
        /// </summary>
        public bool IsAllOk
        {
            get
            {
                // Only Bluetooth and the two battery flags decide success; the connection and
                // streaming results choose which error is shown but do not change this value. A
                // null flag counts as not OK.
                return this.IsBluetoothOK == true &&
                       this.IsHIBatteryOK == true &&
                       this.IsMobileBatteryOK == true;
            }
        }

        /// <summary>
        /// Indicates if all properties have been checked (regardless of values)
        /// </summary>
        public bool AreAllChecksPerformed
        {
            get
            {
                // True once the three flags used by IsAllOk have any value, including false; a
                // Refresh that stops early leaves at least one of them null.
                return this.IsBluetoothOK.HasValue &&
                       this.IsHIBatteryOK.HasValue &&
                       this.IsMobileBatteryOK.HasValue;
            }
        }

        /// <summary>
        /// Color used as Fullscreen Title Background
        /// </summary>
        public PelnoDor TitleBackgroundColor
        {
            get { return this.titleBackgroundColor; }
            set
            {
                this.titleBackgroundColor = value;
            }
        }

        /// <summary>
        /// If true, allow HIs not to be paired or connected when performing 
        /// readycheck when the readycheck is used for watching firmware upgrades
        /// </summary>
        public bool AllowDisconnected { get; set; }

        private bool isRefreshing;
        public bool IsRefreshing
        {
            get { return this.isRefreshing; }
            set
            {
                this.isRefreshing = value;
                this.RaisePropertyChanged(() => this.IsRefreshing);
            }
        }

        #region Errors

        public bool ShowGeneralError
        {
            get { return this.showGeneralError; }
            set
            {
                this.showGeneralError = value;
                this.RaisePropertyChanged(() => ShowGeneralError);
            }
        }

        public bool ShowBleError
        {
            get { return this.showBleError; }
            set
            {
                this.showBleError = value;
                this.RaisePropertyChanged(() => ShowBleError);
            }
        }

        private bool showGeneralError;
        private bool showBleError;

        #endregion

        private IMvxCommand cancelButtonCommand;
        private ToolbarButtonViewModel cancelButton;

        /// <summary>
        /// The Click command is the CancelButtonCommand value at the time of creation, so a later
        /// change to that property only takes effect after the next SetErrorItems.
        /// </summary>
        private ToolbarButtonViewModel CreateCancelbutton()
        {
            return new ToolbarButtonViewModel
            {
                ButtonType = ToolbarButtonType.Cancel,
                Click = CancelButtonCommand,
                HorizontalAlignment = Alignment.Right,
                Label = null,
                Icon = new IconViewModel
                {
                    IconName = "icon_close_m",
                    NormalColor = SharedThemeManager.LightTheme.Element
                },
                IconHorizontalAlignment = Alignment.Left
            };
        }

        public IMvxCommand CancelButtonCommand
        {
            get { return this.cancelButtonCommand; }
            set
            {
                this.SetProperty(ref this.cancelButtonCommand, value);
                // Assigning a command while a check is failing rebuilds the error state at once,
                // so the new cancel button shows up without waiting for another Refresh.
                if (!this.IsAllOk)
                    this.SetErrorItems();
            }
        }

        private ToolbarButtonViewModel CancelButton
        {
            get { return this.cancelButton; }
            set
            {
                // The old button is removed before the new one is stored, so the footer never
                // holds two cancel buttons from this view model; assigning null just removes it.
                if (this.cancelButton != null)
                    footer.ButtonList.Remove(this.cancelButton);

                this.SetProperty(ref this.cancelButton, value);

                if (value != null)
                    footer.AddButton(value);
            }
        }


        /// <summary>
        /// async void, so callers cannot await it; they learn of the result through OkStateChanged,
        /// the success handler or the public flags. The order is Bluetooth, connection, streaming,
        /// phone battery, instrument battery. Each failure returns early, and the finally block
        /// still reports the state.
        /// </summary>
        public async void Refresh()
        {
            // A second call while one is running is ignored rather than queued.
            if(this.IsRefreshing)
                return;
            
            this.ShowCheckingViewModels();
            this.IsRefreshing = true;
            this.ShowGeneralError = false;
            this.ShowBleError = false;

            // This wait happens before the try block, so IsRefreshing stays true for at least one
            // second even if the first check fails.
            await Task.Delay(1000);

            try
            {
                // Every flag is reset to null so that checks not reached in this run read as "not
                // performed" instead of keeping old results.
                this.IsBluetoothOK = this.IsHIBatteryOK = this.IsMobileBatteryOK =  this.IsConnectionOK = this.IsStreamingOK = null;
                this.IsReconnectNeeded = false;
                await Task.Delay(RefreshIntervalDelay);

                if (this.bleManager != null)
                {
                    UpdateBluetoothEnabledState(this.bleManager.State);
                }
                // Stops here when Bluetooth is off; connection, streaming and both battery flags
                // stay null, and SetErrorItems shows the Bluetooth error.
                if (this.IsBluetoothOK == false)
                {
                    return;
                }

                // Because Update Hearing Aid Has Enough Battery state can change progres view to show 
                // HI-Reconnect dialog this awaits the previous delay so it does not conflict
                await Task.Delay(RefreshIntervalDelay);
                if (AllowDisconnected)
                {
                    // When firmware is being watched, a fully connected system passes directly;
                    // otherwise the firmware update mode of each paired instrument decides.
                    if (this.hearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
                    {
                        this.IsConnectionOK = true;
                    }
                    else
                    {
                        IFirmwareUpdateManager fwMgr = Mvx.IoCProvider.GetSingleton<IFirmwareUpdateManager>();
                        var connectionOK = true;
                        // Instruments in state UNPAIRED are skipped; if none remain, connectionOK
                        // keeps its initial true.
                        foreach (IHearingInstrument hi in this.hearingModel.CurrentHearingSystem.GetPairedHearingInstruments().Where(x => x.State != HearingInstrumentState.UNPAIRED))
                        {
                            // The check sits at the top of the loop, so after an instrument in
                            // Deploy mode is found the next iteration stops before querying
                            // further instruments.
                            if (!connectionOK)
                            {
                                break;
                            }
                            // Unknown and Download mode count as connected and Deploy as not
                            // connected; any other mode leaves the current value unchanged.
                            switch (await fwMgr.GetFirmwareUpdateHIModeAsync(hi.Info.HIID))
                            {
                                case FirmwareUpdateManagerHIMode.Unknown:
                                case FirmwareUpdateManagerHIMode.Download:
                                    connectionOK = true;
                                    break;
                                case FirmwareUpdateManagerHIMode.Deploy:
                                    connectionOK = false;
                                    break;
                            }
                        }
                        this.IsConnectionOK = connectionOK;
                    }
                }
                else
                {
                    // Without AllowDisconnected the system must be fully connected for this check
                    // to pass.
                    this.IsConnectionOK = this.hearingModel.CurrentHearingSystem.HearingSystemFullyConnected();
                }
                if (this.IsConnectionOK == false)
                {
                    return;
                }

                // Because Update Hearing Aid Has Enough Battery state can change progres view to show 
                // HI-Reconnect dialog this awaits the previous delay so it does not conflict
                await Task.Delay(RefreshIntervalDelay);
                // Any connected instrument that is streaming audio fails the check, and both
                // battery checks are skipped.
                if (IsStreamingAudio())
                {
                    IsStreamingOK = false;
                    return;
                }
                this.IsStreamingOK = true;

                await Task.Delay(RefreshIntervalDelay);
                if (batteryStatusService != null)
                {
                    // The phone battery is read once here; later battery events update the same
                    // flag through BatteryStatusService_BatteryChanged.
                    UpdateMobileBatteryStatus(batteryStatusService.Status, batteryStatusService.RemainingChargePercent);
                    await Task.Delay(RefreshIntervalDelay);
                }
                await Task.Delay(RefreshIntervalDelay);
                await UpdateHearingAidChargedLevelState();
                // Both paths end in the finally block; this return only skips the code that
                // follows inside the try.
                if (!this.IsReconnectNeeded && this.IsHIBatteryOK.GetValueOrDefault())
                {
                    return;
                }
            }
            finally
            {
                // IsRefreshing is cleared before OnOkStateChanged, so anything reacting to the
                // event can start a new Refresh.
                this.IsRefreshing = false;

                // Runs after every exit from the try, including the early returns, so the page
                // always moves from the loading view to either success or an error view.
                OnOkStateChanged();
            }
        }

        private void ShowCheckingViewModels()
        {
            // Clearing the cancel button while checking means the only way out during a refresh is
            // its completion; SetErrorItems adds the button back afterwards if a command is set.
            CancelButton = null;
            HeaderInformation.Message.Text = new Classes.StringsIds("RemoteOptimizationRFXInstallationLabelInstallUpdatePleaseWait");
            // Replaces the whole caller-owned list with two empty spacer headers, a wait header,
            // another spacer and a loading indicator.
            this.pageElements.Reload(new PageElementViewModel[]
                {
                    MessagePageElementViewModel.CreateHeaderMessageWithText(new Classes.StringsIds()),
                    MessagePageElementViewModel.CreateHeaderMessageWithText(new Classes.StringsIds()),
                    MessagePageElementViewModel.CreateHeaderWithText(new Classes.StringsIds("RemoteOptimizationRFXInstallationLabelInstallUpdatePleaseWait")),
                    MessagePageElementViewModel.CreateHeaderMessageWithText(new Classes.StringsIds()),
                    new LoadingViewModel { Message = new Classes.StringsIds() }
                });
        }

        /// <summary>
        /// Returns a fixed code for the first failing check, looking at Bluetooth, instrument
        /// battery and phone battery in that order. Null counts as failed, so a refresh stopped by
        /// a connection error reports "HIBattery".
        /// </summary>
        public string GetReadyCheckReason()
        {
            if (this.IsAllOk)
                return "AllChecksOK";

            if (this.IsBluetoothOK == false || this.IsBluetoothOK == null)
                return "BlueTooth";
                
            if (this.IsHIBatteryOK == false || this.IsHIBatteryOK == null)
                return "HIBattery";
                
            if (this.IsMobileBatteryOK == false || this.IsMobileBatteryOK == null)
                return "MobileBattery";

            return "Unknown";
        }

        /// <summary>
        /// The passed state is ignored and the manager's current State is read instead. Only
        /// IsBluetoothOK changes; OkStateChanged is not raised, so the shown page updates on the
        /// next Refresh.
        /// </summary>
        private void OnBLEStateChanged(BLEState state)
        {
            UpdateBluetoothEnabledState(this.bleManager.State);
        }

        /// <summary>
        /// Updates only IsMobileBatteryOK and does not raise OkStateChanged, so the error page
        /// stays as it is until the next refresh.
        /// </summary>
        private void BatteryStatusService_BatteryChanged(object sender, EventArgs e)
        {
            Microsoft.Maui.Devices.BatteryState status = batteryStatusService.Status;
            int percentageLeft = batteryStatusService.RemainingChargePercent;
            this.UpdateMobileBatteryStatus(status, percentageLeft);
        }
        
        /// <summary>
        /// Chooses the first failing check in the order Bluetooth, connection, streaming,
        /// instrument battery, phone battery, with null counting as failed. For example, Bluetooth
        /// true and connection false after an early return shows the connection error. When IsAllOk
        /// is false, one of these branches always matches.
        /// </summary>
        private void SetErrorItems()
        {
            var configuration = this.hearingModel.CurrentHearingSystem.Configuration;
            // singleHI is true when any paired instrument reports BatteryChargingSupported; it
            // selects the string ids with the extra R in the instrument battery texts.
            var singleHI = this.hearingModel.CurrentHearingSystem.GetPairedHearingInstruments().Any(hi => hi.BatteryChargingSupported);

            // On success the cancel button is removed and the success handler runs; this happens
            // every time OnOkStateChanged fires while all three flags are true.
            if (this.IsAllOk)
            {
                CancelButton = null;
                this.successHandler();
                return;
            }

            string image = null;
            StringsIds title = null;
            StringsIds body = null;
            StringsIds headerInfo = null;

            // The cancel button is only offered when the caller has assigned a
            // CancelButtonCommand.
            if (this.CancelButtonCommand != null)
                CancelButton = CreateCancelbutton();

            // Only this branch sets ShowBleError; every other failure sets ShowGeneralError, and
            // Refresh clears both at its start.
            if (this.IsBluetoothOK == false || this.IsBluetoothOK == null)
            {
                headerInfo = new StringsIds("RFXInstallationErrorBluetoothHeader");
                image = "checkpoint_bluetooth";

                title = new StringsIds("BluetoothEnableButtonText");
                body = new StringsIds("RFXInstallationErrorBluetoothBody");

                ShowBleError = true;
                this.ShowError(headerInfo, image, title, body);
            }
            else if (this.IsConnectionOK == false || this.IsConnectionOK == null)
            {
                headerInfo = new StringsIds("RFXInstallationErrorNoConnectionHeader");
                image = "checkpoint_connection";

                // The hearing system configuration chooses between two string variants for both
                // the title and the body.
                title = configuration == HearingSystemConfiguration.BINAURAL
                    ? new StringsIds("RFXInstallationErrorNoConnectionTitleSingle")
                    : new StringsIds("RFXInstallationErrorNoConnectionTitle");
                body = configuration == HearingSystemConfiguration.BINAURAL
                    ? new StringsIds("RFXInstallationErrorNoConnectionBodySingle")
                    : new StringsIds("RFXInstallationErrorNoConnectionBody");

                ShowGeneralError = true;
                this.ShowError(headerInfo, image, title, body);
            }
            else if (this.IsStreamingOK == false || this.IsStreamingOK == null)
            {
                headerInfo = new StringsIds("RFXInstallationErrorStreamerHeader");
                image = "checkpoint_streamer";
                title = new StringsIds("RemoteOptimizationRftInstallTurnOffTitle");
                body = new StringsIds("RFXInstallationErrorStreamerBody");

                ShowGeneralError = true;
                this.ShowError(headerInfo, image, title, body);
            }
            else if (this.IsHIBatteryOK == false || this.IsHIBatteryOK == null)
            {
                headerInfo = new StringsIds("RFXInstallationErrorHIBatteryHeader");
                image = "checkpoint_power_aid";

                // The two flags give four combinations of string ids for the title and the body:
                // singleHI picks the R variants, and the configuration picks between the plain and
                // Single ids.
                if (singleHI)
                    title = configuration == HearingSystemConfiguration.BINAURAL
                            ? new StringsIds("RFXInstallationErrorRHIBatteryTitle")
                            : new StringsIds("RFXInstallationErrorRHIBatteryTitleSingle");
                else
                    title = configuration == HearingSystemConfiguration.BINAURAL
                        ? new StringsIds("RFXInstallationErrorHIBatteryTitle")
                        : new StringsIds("RFXInstallationErrorHIBatteryTitleSingle");

                if (singleHI)
                    body = configuration == HearingSystemConfiguration.BINAURAL
                        ? new StringsIds("RFXInstallationErrorRHIBatteryBody")
                        : new StringsIds("RFXInstallationErrorRHIBatteryBodySingle");
                else
                    body = configuration == HearingSystemConfiguration.BINAURAL
                        ? new StringsIds("RFXInstallationErrorHIBatteryBody")
                        : new StringsIds("RFXInstallationErrorHIBatteryBodySingle");

                ShowGeneralError = true;
                this.ShowError(headerInfo, image, title, body);
            }
            else if (this.IsMobileBatteryOK == false || this.IsMobileBatteryOK == null)
            {
                headerInfo = new StringsIds("RFXInstallationErrorDeviceBatteryHeader");
                image = "checkpoint_power_mobile";
                title = new StringsIds("RFXInstallationErrorDeviceBatteryTitle");
                body = new StringsIds("RFXInstallationErrorDeviceBatteryBody");

                ShowGeneralError = true;
                this.ShowError(headerInfo, image, title, body);
            }

            // The earlier return for IsAllOk means this is always true at this point, so every
            // error view gets a Retry button.
            if (!this.IsAllOk)
            {
                ShowRetryButton();
            }
            // The same values are copied into the header and the error label view models, so
            // bindings to ErrorImage, ErrorHeader and ErrorBody match the rebuilt page.
            this.HeaderInformation.Message.Text = headerInfo;

            this.ErrorImage.IconName = image;
            this.ErrorHeader.Text = title;
            this.ErrorBody.Text = body;
        }

        /// <summary>
        /// Replaces the whole page element list with two empty spacer headers, then the header, the
        /// centred image, the title and the body.
        /// </summary>
        private void ShowError(StringsIds headerInfo, string image, StringsIds title, StringsIds body)
        {
            this.pageElements.Reload(new PageElementViewModel[]
                {
                    MessagePageElementViewModel.CreateHeaderMessageWithText(new Classes.StringsIds()),
                    MessagePageElementViewModel.CreateHeaderMessageWithText(new Classes.StringsIds()),
                    MessagePageElementViewModel.CreateHeaderWithText(headerInfo),
                    ImagePageElementViewModel.CreateWithImage(image, null, ViewContentMode.Center),
                    MessagePageElementViewModel.CreateDefaultCenteredWithText(title),
                    MessagePageElementViewModel.CreateDefaultCenteredWithText(body)
                });
        }

        /// <summary>
        /// Clears only the three error view models; the page elements and HeaderInformation keep
        /// their current content.
        /// </summary>
        public void ClearErrorMessages()
        {
            this.ErrorImage.IconName = null;
            this.ErrorHeader.Text = null;
            this.ErrorBody.Text = null;
        }

        /// <summary>
        /// Removes the Retry button before refreshing; the cancel button is removed by
        /// ShowCheckingViewModels inside Refresh.
        /// </summary>
        private void Retry(PageViewModelBase obj)
        {
            ClearButtons();
            Refresh();
        }


        /// <summary>
        /// Removing the other non-cancel buttons first keeps repeated errors from piling up Retry
        /// buttons; the command can always execute.
        /// </summary>
        private void ShowRetryButton()
        {
            ClearButtons();
            footer.AddButton(new ToolbarButtonViewModel()
            {
                Click = new SimplePageButtonCommand(Retry, (m) => { return true; }),
                Label = new LabelViewModel()
                {
                    Text = new Classes.StringsIds("RemoteOptimizationRFXInstallationRetryButtonText"),
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActiveCenter
                }
            });
        }

        private void ClearButtons(bool keepCancel = true)
        {
            // Takes a snapshot with ToArray so the footer collection is not changed while it is
            // being enumerated; buttons of type Cancel are always kept, whatever keepCancel says.
            var buttons = footer.ButtonList.Where(x => x.ButtonType != ToolbarButtonType.Cancel).ToArray();

            foreach (var button in buttons)
            {
                footer.ButtonList.Remove(button);
            }
        }

        /// <summary>
        /// Maps null to Undefined, true to Selected and false to Unselected, then raises the OK
        /// event, which may invoke the success handler if all three flags are already true.
        /// </summary>
        private void SetState(bool? value, ReadyCheckRadioButtonViewModel model)
        {
            if (model == null)
                return;

            if (!value.HasValue)
                model.State = RadioButtonState.Undefined;
            else
                model.State = value.GetValueOrDefault(false) ? RadioButtonState.Selected : RadioButtonState.Unselected;

            this.OnOkStateChanged();
        }

        #region State Change Methods        
        /// <summary>
        /// Demo mode takes the stored demo value; otherwise Bluetooth counts as OK only in
        /// BLEState.Ready.
        /// </summary>
        private void UpdateBluetoothEnabledState(BLEState state)
        {
            if (this.hearingModel.DemoMode)
            {
                this.IsBluetoothOK = this.demoModeResults.IsBluetoothOK;
                return;
            }
            this.IsBluetoothOK = state == BLEState.Ready;
        }

        /// <summary>
        /// Besides IsHIBatteryOK this may set IsReconnectNeeded and open the reconnect dialog,
        /// which is why Refresh awaits delays before the steps that follow.
        /// </summary>
        private async Task UpdateHearingAidChargedLevelState()
        {
            if (this.hearingModel.DemoMode)
            {
                this.IsHIBatteryOK = this.demoModeResults.IsHIBatteryOK;
                return;
            }
            // In firmware watching mode no battery levels are read; the check fails only if a
            // paired instrument is in Deploy mode.
            if (AllowDisconnected)
            {
                IFirmwareUpdateManager fwMgr = Mvx.IoCProvider.GetSingleton<IFirmwareUpdateManager>();
                IHearingInstrument[] hiSides = this.hearingModel.CurrentHearingSystem.GetPairedHearingInstruments().ToArray();
                foreach (var hi in hiSides)
                {
                    var mode = await fwMgr.GetFirmwareUpdateHIModeAsync(hi.Info.HIID);

                    // The first instrument found in Deploy mode ends the loop, so later
                    // instruments are not queried.
                    if (mode == FirmwareUpdateManagerHIMode.Deploy)
                    {
                        logger.Warn("Did not find {0} hi", hi.Side);
                        this.IsHIBatteryOK = false;
                        this.IsReconnectNeeded = true;
                        if (this.AutoShowReconnectDialog)
                        {
                            AskUserToReconnectHIs();
                        }
                        return;
                    }
                }
                // Reached when no paired instrument is in Deploy mode, including when no
                // instruments are paired.
                this.IsHIBatteryOK = true;
            }
            else
            {
                // Battery levels are only read when the whole system is connected; otherwise a
                // reconnect is flagged instead.
                if (this.hearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
                {
                    this.IsHIBatteryOK = !this.hearingModel.CurrentHearingSystem.AnyLowBatteries();
                }
                else
                {
                    this.IsReconnectNeeded = true;
                    this.IsHIBatteryOK = false;
                    // Displaying the reconnect dialog before the user has pressed 'Refresh',
                    // will confuse them; the AutoReconnectDialog is always false for the CheckList, 
                    // since the VM doesn't know when/if the user wants to confirm there whereabouts.
                    if (this.AutoShowReconnectDialog)
                    {
                        AskUserToReconnectHIs();
                    }
                }
            }
        }

        /// <summary>
        /// The counter lives as long as this view model and counts every dialog shown, whether
        /// opened automatically or by a caller.
        /// </summary>
        int reconnectDialogCount = 0;
        /// <summary>
        /// Number of dialogs after which a cancel button is also offered.
        /// </summary>
        const int ReconnectCancelAvailableCount = 3;
        /// <summary>
        /// Shows a dialog asking for the instruments to be reconnected. Retry, or cancel without a
        /// cancellation handler, runs the optional completion and then Refresh after half a second.
        /// Cancel with a handler calls cancellationHandler instead of refreshing.
        /// </summary>
        public void AskUserToReconnectHIs(Action completion = null)
        {
            this.reconnectDialogCount++;
            // Both commands only set this flag; the real action happens in the dialog's completion
            // handler, which runs for either button.
            bool abortReadyCheck = false;
            MvxCommand cancel =
                new MvxCommand(() =>
                {
                    // Special care needs to be taken when aborting the
                    // readycheck, as the Refresh-method must run to completion.
                    // Therefore we need a special flag to signal to out callback
                    // which route to take.
                    abortReadyCheck = true;
                });

            MvxCommand reconnect =
                new MvxCommand(() =>
                {
                    abortReadyCheck = false;
                });

            var buttons = new System.Collections.Generic.List<DialogButtonViewModel>();

            // Cancel is offered from the call where the counter reaches three onwards. The
            // counter is kept for the life of this view model and is never reset.
            if (this.reconnectDialogCount >= ReconnectCancelAvailableCount)
            {
                // With three or more dialogs shown, cancel is added first, so the retry button
                // stays last.
                buttons.Add(
                    DialogViewModelInitArguments.CreateDefaultButton(
                        new Classes.StringsIds("CompatibilityButtonCancel"),
                        cmd: cancel
                    ));
            }

            buttons.Add(
                DialogViewModelInitArguments.CreateDefaultButton(
                    text: new Classes.StringsIds("RemoteOptimizationRFXInstallationRetryButtonText"),
                    cmd: reconnect
                ));

            // The bold style goes on the last button, which is always the retry button.
            FontStyle bfs = SharedThemeManager.LightTheme.FontStyles.Button2;
            bfs.Weight = "Bold";
            buttons[buttons.Count - 1].Label.FontStyle = bfs;

            // Fewer than two paired instruments selects the singular message.
            var hiSidesCount = this.hearingModel.CurrentHearingSystem.GetPairedHearingInstruments().Count;

            DialogViewModel.ShowDialog(
                new Classes.StringsIds("HelpConnectivityMissingTitle"),
                hiSidesCount < 2 ? new Classes.StringsIds("RemoteOptimizationRFXInstallationLabelNoConnectionToHISingle")
                                   : new Classes.StringsIds("RemoteOptimizationRFXInstallationLabelNoConnectionToHI"),
                buttons,
                completionHandler: async dlg =>
                {
                    // If cancel was chosen but no cancellation handler exists, control falls
                    // through to the retry path and refreshes again.
                    if (abortReadyCheck && this.cancellationHandler != null)
                    {
                        this.cancellationHandler();
                    }
                    else
                    {
                        // A disposed view model neither runs the completion nor refreshes.
                        if (!this.isDisposed)
                        {
                            if (null != completion)
                            {
                                completion();
                            }

                            // Half a second passes after the dialog closes before a new Refresh
                            // starts; a Refresh still running at that point makes this call return
                            // at once.
                            await Task.Delay(500);
                            Refresh();
                        }
                    }
                },
                orientation: GNOrientation.Horizontal,
                uitestid: UITestIDs.DialogBoxHiReconnect
            );
        }

        /// <summary>
        /// An Unknown state always fails; otherwise the phone passes at the minimum level or while
        /// charging. Examples: 20 and Charging passes, 30 and Discharging passes, 20 and
        /// Discharging fails.
        /// </summary>
        private void UpdateMobileBatteryStatus(BatteryState status, int level)
        {
            if (this.hearingModel.DemoMode)
            {
                this.IsMobileBatteryOK = this.demoModeResults.IsMobileBatteryOK;
                return;
            }
            switch (status)
            {
                case BatteryState.Unknown:
                    this.IsMobileBatteryOK = false;
                    break;
                default:
                    this.IsMobileBatteryOK = level >= MinimumMobileDeviceBatteryLevel || status == BatteryState.Charging;
                    break;
            }
        }
        #endregion

        #region streaming status update methods
        /// <summary>
        /// Only connected instruments are checked; one streaming instrument is enough to return
        /// true.
        /// </summary>
        private bool IsStreamingAudio()
        {
            foreach (var hi in this.hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments().ToArray())
            {
                if (hi.IsStreamingAudio)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region overrides
        /// <summary>
        /// Re-attaches the BLE and battery handlers whenever the view appears again after
        /// ViewDisappeared removed them.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppeared();
            this.AttachEventHandlers();
        }

        private void AttachEventHandlers()
        {
            // Detaching first keeps a single subscription per event even though the constructor
            // already subscribed.
            this.DetachEventHandlers();

            this.bleManager.OnStateChanged += OnBLEStateChanged;
            this.batteryStatusService.BatteryChanged += BatteryStatusService_BatteryChanged;
        }

        /// <summary>
        /// Removing the handlers here stops flag updates while the view is hidden; ViewAppearing
        /// attaches them again.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            this.DetachEventHandlers();
        }

        /// <summary>
        /// Removing a handler that is not subscribed has no effect, so this can run several times
        /// in a row.
        /// </summary>
        private void DetachEventHandlers()
        {
            this.bleManager.OnStateChanged -= OnBLEStateChanged;
            this.batteryStatusService.BatteryChanged -= BatteryStatusService_BatteryChanged;
        }
        #endregion
    }
}
