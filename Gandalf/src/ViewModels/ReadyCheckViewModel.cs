/*
 * Runs a three-step readiness checklist (Bluetooth, HI battery, mobile device battery) and shows
 * each result as a radio button item. Each result is a nullable bool: null while unchecked, true
 * or false once checked. Refresh runs the steps in order with pauses between them and stops at the
 * first Bluetooth or HI failure. The BLE state and battery events can also update a result between
 * runs. If the HI step finds a missing or bootloader-mode instrument, a reconnect dialog can be
 * shown that ends in a retry or a cancel callback. The file also defines a reboot flow state
 * machine, driven by string event names, that moves between intro, scanning, ready-check and
 * cancel-confirmation states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.Commands;
using Microsoft.Maui.Devices;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Common.Statemachine.Model;
using CyveZo.App.Model;
using CyveZo.App.Model.FirmwareUpdate;
using CyveZo.App.BLE;
using CyveZo.CommonDataFormatAPI.Common;
using Gandalf.Managers;
using Gandalf.ConnectionProgress;
using Gandalf.Services;

namespace Gandalf.ViewModels
{
    public class ReadyCheckListDemoModeResults
    {
        #region Public properties 
        
        public bool IsBluetoothOK { get; set; } = true;
        
        public bool IsHIBatteryOK { get; set; } = true;

        public bool IsMobileBatteryOK { get; set; } = true;

        #endregion
    }

    /// <summary>
    /// A radio button element with a label. ReadyCheckViewModel sets its State from a check result
    /// through SetRadioState.
    /// </summary>
    public class ReadyCheckRadioButtonViewModel: RadioButtonElementViewModel
    {
        #region Private variables

        private LabelViewModel text;

        #endregion

        #region Public properties

        public LabelViewModel Text
        {
            get => text;
            set
            {
                text = value;
                RaisePropertyChanged(nameof(Text));
            }
        }

        #endregion
    }
    
    /// <summary>
    /// Fixed results used in demo mode. Only IsBluetoothOK and IsMobileBatteryOK are read. The demo
    /// HI check asks the current hearing system for low batteries instead. Every value defaults to
    /// true.
    /// </summary>
    public class ReadyCheckDemoModeResults
    {
        #region Public properties 
        
        public bool IsBluetoothOK { get; set; } = true;
        
        public bool IsHIBatteryOK { get; set; } = true;

        public bool IsMobileBatteryOK { get; set; } = true;

        #endregion
    }

    public class ReadyCheckViewModel : MvvmCross.ViewModels.MvxViewModel
    {
        /// <summary>
        /// Mobile battery threshold in percent, compared with RemainingChargePercent. A level of 25
        /// passes and 24 fails, unless the device is charging.
        /// </summary>
        public const float MinimumMobileDeviceBatteryLevel = 25f;
        
        /// <summary>
        /// Pause in milliseconds before each stage. A full run where every check passes waits four
        /// times, about 6000 ms in total.
        /// </summary>
        private const int RefreshIntervalDelay = 1500;
        
        #region Private variables

        private const string DebugPrefix = "#### ReadyCheckViewModel: ";

        private PelnoDor titleBackgroundColor;
        private LabelViewModel title;
        private ReadyCheckRadioButtonViewModel bluetoothCheck;
        private ReadyCheckRadioButtonViewModel hiBatteryCheck;
        private ReadyCheckRadioButtonViewModel mobileBatteryCheck;
                
        /// <summary>
        /// For these three results, null means not checked yet. Refresh sets them back to null when
        /// it starts, and AreAllChecksPerformed relies on that.
        /// </summary>
        private bool? isBluetoothOK;
        private bool? isHIBatteryOK;
        private bool? isMobileBatteryOK;
        private readonly IBatteryStatusService batteryStatusService = Mvx.IoCProvider.GetSingleton<IBatteryStatusService>();
        private IBLEManager bleManager;
        private IHearingModel hearingModel;

        private ReadyCheckDemoModeResults demoModeResults;
        /// <summary>
        /// Called only from the reconnect dialog, and only when the cancel button was pressed. When
        /// it is null, pressing cancel falls through to a retry instead.
        /// </summary>
        private readonly Action cancellationHandler;
        private bool isDisposed;

        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<ReadyCheckViewModel>();
        #endregion

        #region Constructor(s)
        
        public ReadyCheckViewModel(Action cancellationHandler = null): this(null, cancellationHandler)
        {
        }
        
            
        /// <summary>
        /// A null demoModeResults is replaced by an all-true instance, so demo mode never sees
        /// null. Each of the three check items is built with a resource string id and the light
        /// theme body font.
        /// </summary>
        public ReadyCheckViewModel(ReadyCheckDemoModeResults demoModeResults, Action cancellationHandler)
        {
            this.cancellationHandler = cancellationHandler;
            this.demoModeResults = demoModeResults ?? new ReadyCheckDemoModeResults();
            bleManager = Mvx.IoCProvider.GetSingleton<IBLEManager>();
            // The handlers are subscribed here as well as in ViewAppearing. AttachEventHandlers
            // removes them first, so each handler is attached only once.
            bleManager.OnStateChanged += OnBLEStateChanged;
            hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();

            batteryStatusService.BatteryChanged += BatteryStatusService_BatteryChanged;

            TitleBackgroundColor = SharedThemeManager.LightTheme.BackgroundDialog;
            Title = new LabelViewModel{Text = new StringsIds("EntryflowPrepareChecklistTitle"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft};

            BluetoothCheck = new ReadyCheckRadioButtonViewModel{
                Text = new LabelViewModel{
                    Text = new StringsIds("EntryflowPrepareChecklistItem1"),
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft
                }
            };

            HIBatteryCheck = new ReadyCheckRadioButtonViewModel{
                Text =
                    new LabelViewModel
                    {
                        Text = new StringsIds("EntryflowPrepareChecklistItem2"),
                        FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft
                    }
            };

            MobileBatteryCheck = new ReadyCheckRadioButtonViewModel{
                Text = 
                    new LabelViewModel
                    {
                        Text = new StringsIds("EntryflowPrepareChecklistItem3"), 
                        FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft
                    }
            };
        }

        public event EventHandler OkStateChanged;
        /// <summary>
        /// Raised after every radio state change and again when Refresh ends. Subscribers should
        /// therefore expect several calls per run.
        /// </summary>
        private void OnOkStateChanged() => OkStateChanged.Raise(this, EventArgs.Empty);

        #endregion

        public bool? IsBluetoothOK
        {
            get => isBluetoothOK;
            // Stores the value, notifies the binding, then updates the radio item, which also
            // raises OkStateChanged. The other two result setters follow the same order.
            private set 
            {
                isBluetoothOK = value;
                RaisePropertyChanged(nameof(IsBluetoothOK));
                SetRadioState(value, BluetoothCheck);
            }
        }
        public bool? IsHIBatteryOK
        {
            get => isHIBatteryOK;
            private set 
            {
                isHIBatteryOK = value;
                RaisePropertyChanged(nameof(IsHIBatteryOK));
                SetRadioState(value, HIBatteryCheck);
            }
        }
        public bool? IsMobileBatteryOK
        {
            get => isMobileBatteryOK;
            private set 
            {
                isMobileBatteryOK = value;
                RaisePropertyChanged(nameof(IsMobileBatteryOK));
                SetRadioState(value, MobileBatteryCheck);
            }
        }

        /// <summary>
        /// Set when the HI step finds the instruments not fully connected or in bootloader mode.
        /// Refresh resets it to false at the start of every run.
        /// </summary>
        public bool IsReconnectNeeded { get; private set; } = false;

        public bool AutoShowReconnectDialog { get; set; } = false;

        /// <summary>
        /// A result of null counts as not OK. For example, if Bluetooth is false, the run stops
        /// early, the other two stay null, and this returns false.
        /// </summary>
        public bool IsAllOk => (IsBluetoothOK ?? false) && (IsHIBatteryOK ?? false) && (IsMobileBatteryOK ?? false);
        
    /// <summary>
    /// True only when all three results are non-null. That happens only after a run that passed
    /// Bluetooth and HI, or after the events filled in the missing results.
    /// </summary>
    public bool AreAllChecksPerformed => IsBluetoothOK != null && IsHIBatteryOK != null && IsMobileBatteryOK != null;

        #region Public properties 
        
        public PelnoDor TitleBackgroundColor
        {
            get => titleBackgroundColor;
            set { titleBackgroundColor = value; }
        }

        public LabelViewModel Title
        {
            get => title;
            set
            {
                title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public ReadyCheckRadioButtonViewModel BluetoothCheck
        {
            get => bluetoothCheck;
            set
            {
                bluetoothCheck = value;
                RaisePropertyChanged(nameof(BluetoothCheck));
            }
        }

        public ReadyCheckRadioButtonViewModel HIBatteryCheck
        {
            get => hiBatteryCheck;
            set
            {
                hiBatteryCheck = value;
                RaisePropertyChanged(nameof(HIBatteryCheck));
            }
        }

        public ReadyCheckRadioButtonViewModel MobileBatteryCheck
        {
            get => mobileBatteryCheck;
            set
            {
                mobileBatteryCheck = value;
                RaisePropertyChanged(nameof(MobileBatteryCheck));
            }
        }

        /// <summary>
        /// When true, the HI step checks each paired instrument's firmware update mode instead of
        /// reading battery levels.
        /// </summary>
        public bool AllowDisconnected { get; set; }

        public bool IsRefreshing => isRefreshing;

        #endregion

        #region Refresh (Async)

        /// <summary>
        /// Guards against overlapping runs. It is volatile because it is read by whatever thread
        /// calls Refresh and cleared in the finally block.
        /// </summary>
        private volatile bool isRefreshing;

        /// <summary>
        /// Method to call to refresh the readycheck list
        /// to get the current status. 
        /// </summary>
        /// <returns>Task to await</returns>
        public async Task Refresh()
        {
            // A second call while a run is active returns at once. It changes no result and does
            // not raise OkStateChanged.
            if (isRefreshing)
            {
                return;
            }

            isRefreshing = true;
            try
            {
                // Reset
                IsBluetoothOK = IsHIBatteryOK = IsMobileBatteryOK = null;
                IsReconnectNeeded = false;

                // Wait a bit before check, so user can see that stuff is being checked
                await Task.Delay(RefreshIntervalDelay);

                // Bluetooth check
                if (bleManager != null)
                {
                    UpdateBluetoothEnabledState(bleManager.State);
                }

                // If bluetooth isn't ok, skip hiclient check since it'll probably fail anyway
                if (IsBluetoothOK == false)
                {
                    return;
                }

                // wait a bit again
                await Task.Delay(RefreshIntervalDelay);

                // HI battery check
                await UpdateHearingAidChargedLevelState();

                // if reconnect is needed, skip any attempts at reading battery, they will fail
                if (IsReconnectNeeded || IsHIBatteryOK != true)
                {
                    return;
                }

                // wait a bit again
                await Task.Delay(RefreshIntervalDelay);

                // Mobile device's battery , note that this doesn't return a success / error message like the other methods
                if (batteryStatusService != null)
                {
                    // Reads the status and percentage at this moment.
                    // BatteryStatusService_BatteryChanged updates the same result later if either
                    // changes.
                    UpdateMobileBatteryStatus(batteryStatusService.Status, batteryStatusService.RemainingChargePercent);
                    await Task.Delay(RefreshIntervalDelay);
                }
            }
            finally
            {
                // Runs on every exit path, including the early returns. This lets the next Refresh
                // start, and OkStateChanged reports the final state.
                isRefreshing = false;

                OnOkStateChanged();
            }
        }

        /// <summary>
        /// Reads the manager's current State rather than the event argument, then applies the same
        /// rules as Refresh.
        /// </summary>
        private void OnBLEStateChanged(BLEState state) => UpdateBluetoothEnabledState(bleManager.State);

        /// <summary>
        /// Updates only the mobile battery result, whether or not a refresh is running.
        /// </summary>
        private void BatteryStatusService_BatteryChanged(object sender, EventArgs e)
        {
            var status = batteryStatusService.Status;
            var level = batteryStatusService.RemainingChargePercent;
            UpdateMobileBatteryStatus(status, level);
        }

        /// <summary>
        /// Maps null to Undefined, true to Selected and false to Unselected, then raises
        /// OkStateChanged. A missing item is skipped without raising the event.
        /// </summary>
        private void SetRadioState(bool? value, ReadyCheckRadioButtonViewModel model)
        {
            if (model == null)
            {
                return;
            }

            if (value == null)
            {
                model.State = RadioButtonElementViewModel.RadioButtonState.Undefined;
            }
            else
            {
                model.State = value.GetValueOrDefault()
                    ? RadioButtonElementViewModel.RadioButtonState.Selected
                    : RadioButtonElementViewModel.RadioButtonState.Unselected;
            }

            OnOkStateChanged();
        }

        private void UpdateBluetoothEnabledState(BLEState state)
        {
            // In demo mode the real BLE state is ignored and the preset demo value is used.
            if (hearingModel.DemoMode)
            {
                IsBluetoothOK = demoModeResults.IsBluetoothOK;
                return;
            }

            IsBluetoothOK = state == BLEState.PoweredOn;
        }

        /// <summary>
        /// Picks one of four paths in this order: demo mode, AllowDisconnected, a fully connected
        /// hearing system, or not connected. Only the first path that applies runs.
        /// </summary>
        private async Task UpdateHearingAidChargedLevelState()
        {
            if (hearingModel.DemoMode)
            {
                IsHIBatteryOK = !hearingModel.CurrentHearingSystem.AnyLowBatteries();
                return;
            }
            else if (AllowDisconnected)
            {
                // Check if the H/A is in normal mode.
                var fwMgr = Mvx.IoCProvider.GetSingleton<IFirmwareUpdateManager>();
                // Works on an array snapshot of the paired instruments and awaits each mode query
                // in turn. The first instrument found in Bootloader mode ends the loop with a
                // failure. For example, if both instruments are in normal mode, the result is
                // true.
                foreach (var hi in hearingModel.CurrentHearingSystem.GetPairedHearingInstruments().ToArray())
                {
                    var hiMode = await fwMgr.GetFirmwareUpdateHIModeAsync(hi.Info.HIID, true);
                    if (hiMode == FirmwareUpdateManagerHIMode.Bootloader)
                    {
                        logger.Warn("Did not find {0} hi", hi.Side);
                        IsHIBatteryOK = false;
                        IsReconnectNeeded = true;
                        if (AutoShowReconnectDialog)
                        {
                            AskUserToReconnectHIs();
                        }
                        return;
                    }
                }
                IsHIBatteryOK = true;
            }
            else if (hearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
            {
                // Every connected instrument must have a sufficient battery level. The first one
                // that fails sets the result to false and stops the loop.
                foreach (var hearingInstrument in hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments())
                {
                    var level = GetBatteryLevel(hearingInstrument);
                    if (!HIBatteryLevelIsSufficient(level))
                    {
                        IsHIBatteryOK = false;
                        return;
                    }
                }
                IsHIBatteryOK = true;
            }
            else
            {
                // IsReconnectNeeded is set before the result, so the check in Refresh sees both
                // values once this method returns.
                IsReconnectNeeded = true;
                IsHIBatteryOK = false;
                if (AutoShowReconnectDialog)
                {
                    AskUserToReconnectHIs();
                }
            }
        }
        /// <summary>
        /// Counts how many reconnect dialogs have been shown over the life of this view model. It
        /// decides when the cancel button appears.
        /// </summary>
        private int reconnectDialogCount;
        private const int ReconnectCancelAvailableCount = 3;
        /// <summary>
        /// Only NotUsed and Full pass. Half, Empty and NotConnected all make the HI check fail.
        /// </summary>
        private bool HIBatteryLevelIsSufficient(BatteryLevel level) => level == BatteryLevel.NotUsed || level == BatteryLevel.Full;

        /// <summary>
        /// Shows the reconnect dialog. When it closes, it either calls cancellationHandler or runs
        /// the optional completion and then Refresh again.
        /// </summary>
        public void AskUserToReconnectHIs(Action completion = null)
        {
            reconnectDialogCount++;
            // Captured by both button commands. The dialog's completion handler reads it to tell
            // cancel from retry.
            var abortReadyCheck = false;
            var cancelCommand = new MvxCommand(() =>
            {
                abortReadyCheck = true;

            });
            var retryCommand = new MvxCommand(() =>
            {
                abortReadyCheck = false;
            });

            var buttons = new List<DialogButtonViewModel>();
            // The cancel button is added once the counter reaches 3, that is from the third
            // dialog shown onward; the first two offer retry only. The
            // counter is never reset here.
            if (reconnectDialogCount >= ReconnectCancelAvailableCount)
            {
                buttons.Add(DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("CompatibilityButtonCancel"), cancelCommand, true));
            }
            buttons.Add(DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("RemoteOptimizationRFXInstallationRetryButtonText"), retryCommand, true));
            // The last button, which is always retry, gets the bold Button2 font.
            var buttonFont = SharedThemeManager.LightTheme.FontStyles.Button2;
            buttonFont.Weight = "Bold";
            buttons[^1].Label.FontStyle = buttonFont;
            
            // Picks the singular message when fewer than two instruments are paired. Zero or one
            // paired instrument gives the singular text, two gives the plural.
            var numberOfPairedHis = hearingModel.CurrentHearingSystem.GetPairedHearingInstruments().Count;

            DialogViewModel.ShowDialog(new StringsIds("HelpConnectivityMissingTitle"), numberOfPairedHis < 2 ? new StringsIds("RemoteOptimizationRFXInstallationLabelNoConnectionToHISingle") : new StringsIds("RemoteOptimizationRFXInstallationLabelNoConnectionToHI"), buttons, completionHandler: async (dlg) =>
           {
               // Cancel pressed with a handler present ends the ready check and skips the refresh.
               if (abortReadyCheck && cancellationHandler != null)
               {
                   cancellationHandler.Invoke();
                   return;
               }
               else if (!isDisposed)
               {
                   completion?.Invoke();
                   // Waits 500 ms before rerunning the checklist. If a run is still active at that
                   // point, Refresh returns at once.
                   await Task.Delay(500);
                   await Refresh();
               }
           }, uitestid: UITestIDs.DialogBoxHiConnectionIssue);
        }

        /// <summary>
        /// Turns an instrument's state and battery values into a BatteryLevel. Null and NotInUse
        /// give NotUsed, Paired or Unpaired give NotConnected, and otherwise the battery values
        /// decide.
        /// </summary>
        private BatteryLevel GetBatteryLevel(IHearingInstrument hi)
        {
            if (hi == null)
            {
                return BatteryLevel.NotUsed;
            }

            var batteryLevel = hi.BatteryLevel;
            if (hi.State == HearingInstrumentState.NotInUse)
            {
                return BatteryLevel.NotUsed;
            }

            if(hi.State == HearingInstrumentState.Paired || hi.State == HearingInstrumentState.Unpaired)
            {
                return BatteryLevel.NotConnected;
            }

            // A battery level of 1 or less gives Empty, even if IsBatteryLevelLow is false. For
            // example, level 1 gives Empty, and level 3 with IsBatteryLevelLow set gives Half.
            if (batteryLevel <= 1)
            {
                return BatteryLevel.Empty;
            }
            else if (hi.IsBatteryLevelLow)
            {
                return BatteryLevel.Half;
            }

            return BatteryLevel.Full;
        }

        private void UpdateMobileBatteryStatus(BatteryState status, int level)
        {
            // In demo mode the status and level arguments are ignored.
            if (hearingModel.DemoMode)
            {
                IsMobileBatteryOK = demoModeResults.IsMobileBatteryOK;
                return;
            }

            if (status != BatteryState.Unknown)
            {
                // A charging device passes at any level. For example, 10 percent while charging
                // gives true, 30 percent while discharging gives true, and 20 percent while
                // discharging gives false. An Unknown status always gives false.
                IsMobileBatteryOK = level >= MinimumMobileDeviceBatteryLevel || status == BatteryState.Charging;
            }
            else
            {
                IsMobileBatteryOK = false;
            }
        }

        /// <summary>
        /// Reattaches the BLE and battery handlers each time the view appears, so results keep
        /// updating while it is shown.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();

            AttachEventHandlers();
        }

        /// <summary>
        /// Removes the handlers when the view is gone, so no result changes while it is hidden.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            DetachEventHandlers();
        }

        private void AttachEventHandlers()
        {
            // Detaching first keeps handlers from being added twice. This covers repeated
            // appearances and the subscription already made in the constructor.
            DetachEventHandlers();

            if (bleManager != null)
            {
                bleManager.OnStateChanged += OnBLEStateChanged;
            }

            if (batteryStatusService != null)
            {
                batteryStatusService.BatteryChanged += BatteryStatusService_BatteryChanged;
            }
        }

        private void DetachEventHandlers()
        {
            if (bleManager != null)
            {
                bleManager.OnStateChanged -= OnBLEStateChanged;
            }

            if (batteryStatusService != null)
            {
                batteryStatusService.BatteryChanged -= BatteryStatusService_BatteryChanged;
            }
        }
    }
    #endregion

    #region Description of state machine naming constants
    /// <summary>
    /// Event arguments fed to RebootNeededStateMachine. Each transition compares the argument to
    /// one of these strings for equality.
    /// </summary>
    public class RebootNeededEventNames
    {
        public const string RebootCompleted = "RebootCompleted";
        public const string RebootCancelled = "RebootCancelled";
        public const string WaitingToStartCompleted = "WaitingToStartCompleted";
        public const string ScanningSucceeded = "ScanningSucceeded";
        public const string ScanningFailed = "ScanningFailed";
        public const string ReadyCheckSucceeded = "ReadyCheckSucceeded";
        public const string ReadyCheckCancelled = "ReadyCheckCancelled";
        public const string ReadyCheckFailed = "ReadyCheckFailed";
        public const string CancelConfirmed = "CancelConfirmed";
        public const string CancelAborted = "CancelAborted";
    }
    #endregion

    #region State-machine
    /// <summary>
    /// A reboot flow. It goes from the intro to scanning for hearing aids, then to a ready check,
    /// and ends with a failed, succeeded or cancelled report. Each state's entry action calls a
    /// Display method on the instance.
    /// </summary>
    public class RebootNeededStateMachine : CyveZo.App.Common.Statemachine.Model.StateMachine<RebootNeededInstance>
    {
        public RebootNeededStateMachine() : base(nameof(RebootNeededStateMachine))
        {
            // Declare states
            var initialState = this.CreatePseudoState("initial", CyveZo.App.Common.Statemachine.Model.PseudoStateKind.Initial); 
            var finalState = this.CreatePseudoState("end", CyveZo.App.Common.Statemachine.Model.PseudoStateKind.Terminate); 
            var waitingToStartState = this.CreateState("waitingToStart");
            waitingToStartState.Entry(instance => instance.DisplayIntro());
            var scanningForHearingAidsState = this.CreateState("scanningForHearingAids");
            scanningForHearingAidsState.Entry(instance => instance.DisplayWaitingForHearingAids());
            var hearingAidFound = this.CreateState("hearingAidsFound");
            hearingAidFound.Entry(instance => instance.DisplayHearingAidsFound()); 
            var confirmingCancelReboot = this.CreateState("confirmingCancelReboot");
            confirmingCancelReboot.Entry(instance => instance.DisplayConfirmCancelReboot());
            var confirmingCancelReadyCheck = this.CreateState("confirmingCancelReadyCheck");
            confirmingCancelReadyCheck.Entry(instance => instance.DisplayConfirmCancelReadyCheck());
            var failureReadyCheck = this.CreateState("performingFailureReadyCheck");
            // Every entry into this state increases the failure count before showing the failure
            // screen. That count can later change the CanRetry value checked on ScanningFailed.
            failureReadyCheck.Entry(async instance => 
            {
                instance.IncrementFailureCount();
                await instance.DisplayFailureReadyCheck();
            });
            var performingSuccessReadyCheck = this.CreateState("performingSuccessReadyCheck");
            performingSuccessReadyCheck.Entry(async instance => await instance.DisplaySuccessReadyCheck());
            var confirmingCancelSuccessReadyCheck = this.CreateState("confirmingCancelSuccessReadyCheck");
            confirmingCancelSuccessReadyCheck.Entry(instance => instance.DisplayConfirmCancelSuccessReadyCheck());


            // Now define the transitions.
            initialState.To(waitingToStartState);
                     
            // From the intro, RebootCancelled opens the cancel confirmation and
            // WaitingToStartCompleted starts scanning. From the confirmation, CancelAborted
            // returns to the intro.
            waitingToStartState.To(confirmingCancelReboot).When<string>(arg => arg == RebootNeededEventNames.RebootCancelled);
            waitingToStartState.To(scanningForHearingAidsState).When<string>(arg => arg == RebootNeededEventNames.WaitingToStartCompleted); 

            confirmingCancelReboot.To(waitingToStartState).When<string>(arg => arg == RebootNeededEventNames.CancelAborted); 

            // A passing ready check after a failure goes back to the intro, and the flow starts
            // over from there.
            failureReadyCheck.To(waitingToStartState).When<string>(arg => arg == RebootNeededEventNames.ReadyCheckSucceeded);

            scanningForHearingAidsState.To(hearingAidFound).When<string>(arg => arg == RebootNeededEventNames.ScanningSucceeded);
            // ScanningFailed has two exits that depend on instance.CanRetry. If CanRetry is false,
            // the flow ends and ReportFailed is called. If it is true, the flow goes to the
            // failure ready check.
            scanningForHearingAidsState.To(finalState).When<string>((arg, instance) => arg == RebootNeededEventNames.ScanningFailed && !instance.CanRetry).Effect(instance => instance.ReportFailed());
            scanningForHearingAidsState.To(failureReadyCheck).When<string>((arg, instance) => arg == RebootNeededEventNames.ScanningFailed && instance.CanRetry);

            // After the reboot completes, the ready check ends the flow with failed or succeeded.
            // ReadyCheckCancelled asks for confirmation first.
            hearingAidFound.To(performingSuccessReadyCheck).When<string>(arg => arg == RebootNeededEventNames.RebootCompleted);
            performingSuccessReadyCheck.To(finalState).When<string>(arg => arg == RebootNeededEventNames.ReadyCheckFailed).Effect(instance => instance.ReportFailed());
            performingSuccessReadyCheck.To(finalState).When<string>(arg => arg == RebootNeededEventNames.ReadyCheckSucceeded).Effect(instance => instance.ReportSucceeded());
            performingSuccessReadyCheck.To(confirmingCancelSuccessReadyCheck).When<string>(arg => arg == RebootNeededEventNames.ReadyCheckCancelled);

            confirmingCancelSuccessReadyCheck.To(performingSuccessReadyCheck).When<string>(arg => arg == RebootNeededEventNames.CancelAborted);
            confirmingCancelSuccessReadyCheck.To(finalState).When<string>(arg => arg == RebootNeededEventNames.CancelConfirmed).Effect(instance => instance.ReportCancelled());

            confirmingCancelReboot.To(finalState).When<string>(arg => arg == RebootNeededEventNames.CancelConfirmed).Effect(instance => instance.ReportCancelled());

            // Cancelling during the failure check asks for confirmation. Aborting returns to the
            // failure state and runs its entry again, so the failure count goes up again.
            failureReadyCheck.To(confirmingCancelReadyCheck).When<string>(arg => arg == RebootNeededEventNames.ReadyCheckCancelled);
            confirmingCancelReadyCheck.To(failureReadyCheck).When<string>(arg => arg == RebootNeededEventNames.CancelAborted);

            // These transitions end the flow from the failure path, either as failed or, after the
            // cancel is confirmed, as cancelled.
            failureReadyCheck.To(finalState).When<string>(arg => arg == RebootNeededEventNames.ReadyCheckFailed).Effect(instance => instance.ReportFailed());
            confirmingCancelReadyCheck.To(finalState).When<string>(arg => arg == RebootNeededEventNames.CancelConfirmed).Effect(instance => instance.ReportCancelled());

        }
    }
    #endregion
}
