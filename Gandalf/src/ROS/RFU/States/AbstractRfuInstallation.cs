/*
 * Runs one remote firmware installation session as a state machine instance over an ordered list
 * of per-side packages. The current position in that list lives in the shared StateData, and the
 * cache is saved on every change. Each stage method fills the same page view model with a fresh
 * set of elements, and later text updates go through the header, status and time-remaining element
 * fields the last build assigned. Failure handling weighs retry, restore and user-error counters
 * against their maximums, then fires a named event ("Retry", "Restore", "Fail", "Abort",
 * "UserCancelled" and others) through Model.Evaluate. The cloud-facing status is kept in
 * CloudStatus, and derived classes send it out through WriteCloudStatusToCloudAsync.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Statemachine.Model;
using CyveZo.App.Common.Statemachine.Runtime;
using CyveZo.App.Model.FirmwareUpdate;
using CyveZo.App.Model;
using CyveZo.App.Cloud;
using Gandalf.Classes;
using Gandalf.ConnectionProgress;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using ConnectionProgressViewModel = Gandalf.ViewModels.Common.Pages.ConnectionProgressViewModel;

namespace Gandalf.ROS.RFU.States
{
    /// <summary>
    /// Each event this class raises goes through Model.Evaluate with this instance as the subject,
    /// so transitions and the methods they call are defined by the state machine model, not here.
    /// </summary>
    public abstract class AbstractRfuInstallation : StateMachineInstance<AbstractRfuInstallation>
    {
        /// <summary>
        /// Resolved in the constructor and used only by ShowSuccessAsync to open the success page.
        /// </summary>
        private IMvxNavigationService _navigationService;
        /// <summary>
        /// Derived classes decide how and when the value held in CloudStatus is sent; this class
        /// only changes it through the Set...Status methods.
        /// </summary>
        public abstract Task WriteCloudStatusToCloudAsync();
        
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<AbstractRfuInstallation>();
        
        /// <summary>
        /// Both model and viewModel are checked for null in the constructor, so members can use
        /// them without further checks.
        /// </summary>
        private readonly StateMachine<AbstractRfuInstallation> model;
        private readonly AbstractRfuPageViewModel viewModel;
        /// <summary>
        /// Created once in the constructor and placed into every page layout built here, so side
        /// statuses, progress and the center icon carry over from one page to the next.
        /// </summary>
        private ConnectionProgressViewModel connectionProgressElement;
        /// <summary>
        /// This field and the three message element fields after it are reassigned each time a page
        /// layout is built; the Set...Text helpers write into whichever instance was assigned last
        /// and do nothing while the field is still null.
        /// </summary>
        private MessagePageElementViewModel headerTitleElement;
        private MessagePageElementViewModel headerMessageElement;
        private MessagePageElementViewModel statusMessageElement;
        private MessagePageElementViewModel estimatedRemainingMessageElement;
        /// <summary>
        /// Array made from StateData.OrderedValues at construction; CurrentPackageIndex indexes
        /// into it and its length decides IsBinaural.
        /// </summary>
        private RemoteFirmwareUpdateInfo[] packages;
        private ReadyCheckListViewModel readyCheck;
        private CyveZo.App.Tracing.ITracer _tracer;
        private RfuInstallationStatus cloudStatus;
        /// <summary>
        /// Written through the Error property so that a rollback-required firmware error also sets
        /// CriticalErrorHasOccurred.
        /// </summary>
        private Exception error;
        private int retryCount;
        private int restoreCount;
        /// <summary>
        /// Passed to CreateErrorElements to force the battery error texts whatever the stored Error
        /// holds.
        /// </summary>
        private enum ErrorElementsType
        {
            None,
            BatteryFailure_6F
        }
        
        /// <summary>
        /// StateData is set first, and the null checks come next, because DataDictionary and
        /// packages are read from StateData further down.
        /// </summary>
        protected AbstractRfuInstallation(StateMachine<AbstractRfuInstallation> model, AbstractRfuPageViewModel viewModel, RfuFlow stateData)
        {
            _tracer = Mvx.IoCProvider.Resolve<CyveZo.App.Tracing.ITracer>();

            // A null stateData is replaced with a new RfuFlow, so StateData is never null after
            // construction.
            if (stateData == null)
            {
                StateData = new RfuFlow();
            }
            else
            {
                StateData = stateData;
            }

            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            this.viewModel = viewModel;
            this.model = model;
            
            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            // Both the dictionary and the package array come from the same RfuFlow; ToArray makes
            // a separate array, so later changes to the flow's collection do not reach packages.
            DataDictionary = StateData.DataDictionary;
            packages = StateData.OrderedValues.ToArray();
            
            // HideErrors is false, so the progress element shows error states.
            connectionProgressElement = new ConnectionProgressViewModel(true, false) { HideErrors = false };
            
            // A side with no package is marked NotAvailable. For a right-only session the left
            // side becomes NotAvailable and the right keeps its default status.
            if(!packages.Any(x => x.HearingInstrument.EarSide == Earside.Left))
            {
                connectionProgressElement.ConnectionStatus.LeftDeviceProgressViewModel.Status = ConnectionStatus.NotAvailable;
            }
            
            if(!packages.Any(x => x.HearingInstrument.EarSide == Earside.Right))
            {
                connectionProgressElement.ConnectionStatus.RightDeviceProgressViewModel.Status = ConnectionStatus.NotAvailable;
            }
        }

        /// <summary>
        /// Returns null for any index outside the array. With two packages, an index of -1 or 2
        /// yields null, and callers such as CurrentSideLabel and CreateInstallTipsElements handle
        /// that null.
        /// </summary>
        public RemoteFirmwareUpdateInfo CurrentPackage
        {
            get
            {
                if (CurrentPackageIndex < 0 || CurrentPackageIndex >= packages.Length)
                {
                    return null;
                }

                return packages[CurrentPackageIndex];
            }
        }

        /// <summary>
        /// With two packages and index 1, nextIndex is 2 and the result is null, which is how
        /// GoToNextPackage knows it is already on the last package.
        /// </summary>
        public RemoteFirmwareUpdateInfo NextPackage
        {
            get
            {
                var nextIndex = CurrentPackageIndex + 1;

                if (nextIndex < 0 || nextIndex >= packages.Length)
                {
                    return null;
                }

                return packages[nextIndex];
            }
        }
        
        /// <summary>
        /// Packages before the current index count as done, so index 1 of two means one completed
        /// package.
        /// </summary>
        public int CompletedPackageCount => CurrentPackageIndex;

        /// <summary>
        /// Null when there is no current package, which is why callers read it as
        /// CurrentSideLabel?.Text; otherwise the left or right label in lower case.
        /// </summary>
        public StringsIds CurrentSideLabel
        {
            get
            {
                if (CurrentPackage == null) return null;
                
                return (CurrentPackage.HearingInstrument.EarSide == Earside.Left ? 
                    new StringsIds("ROSNewRSRDefineEarsideLabelLeft") : 
                    new StringsIds("ROSNewRSRDefineEarsideLabelRight")).ToLower();
            }
        }

        /// <summary>
        /// All available packages in dictionary form.
        /// </summary>
        protected Dictionary<string, RemoteFirmwareUpdateInfo> DataDictionary { get; }

        /// <summary>
        /// The index of the currently installing fw package.
        /// </summary>
        protected int CurrentPackageIndex
        {
            // The index is kept in StateData, not in this instance, so it is shared with whatever
            // else holds the same RfuFlow.
            get => StateData.CurrentPackageIndex;
            set
            {
                // Each assignment is followed by a save of the RFU cache, so every index change,
                // such as GoToNextPackage, causes one save.
                StateData.CurrentPackageIndex = value;
                ROSCacheHelper.RfuCache.Save();
            }
        }

        /// <summary>
        /// The RFU installation status field in the cloud agent calls.
        /// </summary>
        protected RfuInstallationStatus CloudStatus
        {
            get => cloudStatus;
            set
            {
                // Every status change is traced, including repeats of the same value.
                logger.Trace("Setting cloud status to {0}", value);
                cloudStatus = value;
            }
        }

        protected AbstractRfuPageViewModel ViewModel => viewModel;

        /// <summary>
        /// The exception that occured after a pre-installation issue
        /// </summary>
        protected Exception Error
        {
            get => error;
            set
            {
                // The flag is only ever raised here, never cleared. Once a rollback-required error
                // has been stored, CriticalErrorHasOccurred stays true even if Error is later set
                // to null or to another exception.
                error = value;

                if (FirmwareUpdateError?.RollbackRequired ?? false)
                {
                    CriticalErrorHasOccurred = true;
                }
            }
        }

        /// <summary>
        /// Set to true if FirmwareUpdateException has RollbackRequired.
        /// </summary>
        protected bool CriticalErrorHasOccurred { get; set; }

        /// <summary>
        /// Read-only, because the same instance is reused by every layout and by
        /// SetConnectionStatus.
        /// </summary>
        protected ConnectionProgressViewModel ConnectionProgressElement
        {
            get => connectionProgressElement;
        }

        /// <summary>
        /// Set mainly by the layout builders; SetHeaderText writes into this element.
        /// </summary>
        protected MessagePageElementViewModel HeaderTitleElement
        {
            get { return headerTitleElement; }
            set { headerTitleElement = value; }
        }

        protected MessagePageElementViewModel HeaderMessageElement
        {
            get { return headerMessageElement; }
            set { headerMessageElement = value; }
        }

        protected StateMachine<AbstractRfuInstallation> Model => model;

        /// <summary>
        /// Public so code outside this class can reach the element the status text is written into.
        /// </summary>
        public MessagePageElementViewModel StatusMessageElement
        {
            get { return statusMessageElement; }
            set { statusMessageElement = value; }
        }

        public MessagePageElementViewModel EstimatedRemainingMessageElement
        {
            get { return estimatedRemainingMessageElement; }
            set { estimatedRemainingMessageElement = value; }
        }

        /// <summary>
        /// Only the setter traces the new value; it is not limited here, and CanRetry compares it
        /// with MaxRetryCount.
        /// </summary>
        public int RetryCount
        {
            get => retryCount;
            set 
            {
                retryCount = value;
                logger.Trace("RetryCount set to new value: {0}", value);
            }
        }

        protected bool CanRetry
        {
            get {
                // Once a restore has started, retrying is never allowed again. Otherwise
                // user-error retries are subtracted from the retry count: RetryCount 4 with
                // UserErrorRetryCount 2 gives 2 < 3, so retrying is still allowed.
                var result = !IsRestoreStarted && RetryCount - UserErrorRetryCount < MaxRetryCount;
                logger.Trace("Query for CanRetry returns: {0}. IsRestoreStarted = {1}, RetryCount = {2}, UserErrorRetryCount = {3}, MaxRetryCount = {4}", result, IsRestoreStarted, RetryCount, UserErrorRetryCount, MaxRetryCount);
                return result;
            }
        }

        protected bool CanRestore
        {
            get {
                // Unlike CanRetry, this ignores IsRestoreStarted. RestoreCount 0 with
                // UserErrorRetryCount 0 gives 0 < 3, which is true; once RestoreCount reaches 3
                // with no user errors, it returns false.
                var result = RestoreCount - UserErrorRetryCount < MaxRestoreCount;
                logger.Trace("Query for CanRestore returns: {0}. RestoreCount = {1}, UserErrorRetryCount = {2}, MaxRestoreCount = {3}", result, RestoreCount, UserErrorRetryCount, MaxRestoreCount);
                return result;
            }
        }

        /// <summary>
        /// The number of retry attempts allowed by default.
        /// </summary>
        protected virtual int MaxRetryCount
        {
            // Default of three counted retries, which derived classes may override; PerformRetry
            // adds to RetryCount only when increaseCount is true.
            get { return 3; }
        }

        /// <summary>
        /// The current number of restore attempts.
        /// </summary>
        public int RestoreCount 
        {
            // Raised only by PerformRetry on a counted attempt after the restore has already
            // started, and cleared by ResetRetryCount.
            get => restoreCount;
            set 
            {
                restoreCount = value;
                logger.Trace("RestoreCount set to new value: {0}", value);
            }
        }

        /// <summary>
        /// The number of restore attempts allowed before aborting the entire session.
        /// </summary>
        protected virtual int MaxRestoreCount
        {
            // Default restore limit of three, compared with RestoreCount less UserErrorRetryCount
            // in CanRestore.
            get { return 3; }
        }

        /// <summary>
        /// Has a restore attempt failed?
        /// </summary>
        public bool RestoreFailed { get; set; }

        /// <summary>
        /// The ammount of seconds to wait before starting a new RFU attempt. 
        /// </summary>
        public virtual int RetryWaitIntervalInSeconds { get { return 15; } }

        /// <summary>
        /// retries allowed based on user error.
        /// </summary>
        protected virtual int MaxUserErrorRetryCount
        {
            // Once UserErrorRetryCount reaches this value, AddCancelToCheckIfAllowed gives the
            // ready check a cancel button.
            get { return 3; }
        }

        /// <summary>
        /// Counter for how many times a user error or device error has occurred on the installation page.
        /// </summary>
        public int UserErrorRetryCount { get; set; } = 0;

        /// <summary>
        /// Is the progress indicator visible?
        /// </summary>
        public bool ShowProgress
        {
            // Forwards to the shared progress element, so the value also decides whether
            // DisplayProgress updates anything.
            get => ConnectionProgressElement.ConnectionStatus.DisplayProgress;
            set => ConnectionProgressElement.ConnectionStatus.DisplayProgress = value;
        }

        /// <summary>
        /// The FirmwareUpdateException that occured.
        /// </summary>
        public FirmwareUpdateException FirmwareUpdateError => Error as FirmwareUpdateException;

        /// <summary>
        /// The state data for the model.
        /// </summary>
        protected RfuFlow StateData { get; set; }

        /// <summary>
        /// More than one package means both sides are updated, and many messages switch between
        /// binaural and single texts on this.
        /// </summary>
        protected bool IsBinaural => packages.Length > 1;

        /// <summary>
        /// Has a restore action been started?
        /// </summary>
        protected bool IsRestoreStarted { get; set; }


/// <summary>
/// Assigning the same instance again returns early, so its OkStateChanged handler is not attached a
/// second time; a null value is stored without subscribing anything.
/// </summary>
protected ReadyCheckListViewModel ReadyCheck
        {
            get { return readyCheck; }
            set
            {
                if (readyCheck == value)
                {
                    return;
                }

                readyCheck = value;
                if (value != null)
                {
                    value.OkStateChanged += ReadyCheck_OkStateChanged;
                }
            }
        }

        /// <summary>
        /// Footer buttons are reloaded before the page elements, so the header fields point to the
        /// tips layout once this returns.
        /// </summary>
        public virtual void CreateInstallTipsUIElements()
        {
            logger.Trace("CreateInstallTipsUIElements entered");
            ViewModel.Footer.ButtonList.Reload(CreateInstallTipsButtons());
            var elements = CreateInstallTipsElements();
            ViewModel.PageElements.Reload(elements);
        }
        
        /// <summary>
        /// Marks the current side as Processing with a brand tint and every other side as Unknown,
        /// shows progress, and removes all footer buttons so the installing page offers no actions.
        /// </summary>
        public virtual void CreateInstallUIElements()
        {
            logger.Trace("CreateInstallUIElements entered");
            SetConnectionStatus(HearingInstrumentState.Processing, HearingInstrumentState.Unknown, tintCurrent: true);
            ShowProgress = true;

            ViewModel.Footer.ButtonList.Clear();

            var elements = CreateInstallationElements();
            ViewModel.PageElements.Reload(elements);
        }

        /// <summary>
        /// Same layout as the installation page, but the current side shows NotConnected and
        /// progress is hidden; the element fields are reassigned, so later header and status texts
        /// land on this page.
        /// </summary>
        public virtual void CreateFailingUIElements()
        {
            logger.Trace("CreateFailingUIElements entered");
            SetConnectionStatus(HearingInstrumentState.NotConnected, HearingInstrumentState.Unknown,tintCurrent: true);
            ShowProgress = false;

            var elements = new PageElementViewModel[] {
                CreateHeaderTopSpace(),
                headerTitleElement = MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("RemoteOptimizationRFXInstallationLabelInstallUpdatePleaseWait")),
                headerMessageElement = MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds("RemoteOptimizationRFXInstallationLabelInstallUpdateNextStep")),
                connectionProgressElement,
                new DividerPageElementViewModel() { Height = 90, BackgroundColor = SharedThemeManager.LightTheme.Background },
                statusMessageElement = MessagePageElementViewModel.CreateDefaultCenteredWithText(new StringsIds()),
                new DividerPageElementViewModel() { Height = 8, BackgroundColor = SharedThemeManager.LightTheme.Background },
                estimatedRemainingMessageElement = MessagePageElementViewModel.CreateDefaultCenteredWithText(new StringsIds()),
            };
            ViewModel.PageElements.Reload(elements);
        }

        /// <summary>
        /// The close button first raises the "Close" event and then runs the page's original close
        /// command; see CreateCloseButton.
        /// </summary>
        public void ShowCloseButton()
        {
            logger.Trace("ShowCloseButton entered");
            var buttons = new[] { CreateCloseButton("Close") };
            ViewModel.Footer.ButtonList.Reload(buttons);
        }

        public void SetNotStartedState()
        {
            logger.Trace("SetNotStartedState entered");
            // Each Set...Status method only changes CloudStatus; none of them sends anything.
            CloudStatus = RfuInstallationStatus.NotStarted;
        }

        public void SetInProgressStatus()
        {
            logger.Trace("SetInProgressStatus entered");
            CloudStatus = RfuInstallationStatus.InProgress;
        }

        public void SetFailingStatus()
        {
            // The Warn log includes the current Error, which can still be null when failing is
            // entered without an exception.
            logger.Trace("SetFailingStatus entered");
            CloudStatus = RfuInstallationStatus.Failing;
            logger.Warn("RFU installation failed with error: {0}", Error);
        }

        public void SetSucceededStatus()
        {
            logger.Trace("SetSucceededStatus entered");
            CloudStatus = RfuInstallationStatus.Succeeded;
        }

        /// <summary>
        /// RestoreFailed, set for example by PerformUserCancellation, turns the final status into
        /// ConcludedFailed; otherwise it is Failed.
        /// </summary>
        public void SetFailedStatus()
        {
            logger.Trace("SetFailedStatus entered");
            CloudStatus = RestoreFailed ? RfuInstallationStatus.ConcludedFailed : RfuInstallationStatus.Failed;
        }

        /// <summary>
        /// Moves forward only when another package exists, so the index stays on the last package
        /// instead of running past the array.
        /// </summary>
        public void GoToNextPackage()
        {
            logger.Trace("GoToNextPackage entered");
            if (NextPackage != null)
            {
                CurrentPackageIndex += 1;
            }
        }

        /// <summary>
        /// Blanks the status and time-remaining texts on the current layout; if no layout has
        /// assigned those elements yet, nothing happens.
        /// </summary>
        public void ClearInstallationStatus()
        {
            logger.Trace("ClearInstallationStatus entered");
            SetStatusText(new StringsIds());
            SetEstimatedTimeRemainingText(new StringsIds());
        }

        public virtual async Task ShowSuccessAsync()
        {
            logger.Trace("ShowSuccessAsync entered");
            // Go the success page
            await _navigationService.Navigate<RfuSuccessViewModel, PageViewModelInitArguments>(new PageViewModelInitArguments { FlowId = StateData.Id });
        }

        /// <summary>
        /// Resets the side display and progress first, then replaces the footer with a close button
        /// and the page with the error layout from CreateErrorElements.
        /// </summary>
        public virtual async Task ShowFailureAsync()
        {
            logger.Trace("ShowFailureAsync entered");
            SetConnectionStatus(HearingInstrumentState.NotConnected, HearingInstrumentState.Unknown, tintCurrent: true);
            ShowProgress = false;
            ShowCloseButton();
            var elements = CreateErrorElements();
            
            ViewModel.PageElements.Reload(elements);
        }

        /// <summary>
        /// Updates the center icon in the connectionProgressElement
        /// </summary>
        /// <param name="icon">The icon to show.</param>
        protected void UpdateCenterIcon(IconViewModel icon)
        {
            // The check mark is turned on and Success set to true for any icon, including the
            // error icon; the fallback branch of CreateErrorElements sets Success back to false
            // afterwards.
            connectionProgressElement.ConnectionStatus.EnableCheckMark = true;
            connectionProgressElement.ConnectionStatus.Success = true;
            connectionProgressElement.ConnectionStatus.CheckMark = icon;
        }

        /// <summary>
        /// Shows install tips for the current package.
        /// </summary>
        public virtual async Task ShowInstallTipsForCurrentPackage()
        {
            logger.Trace("ShowInstallTipsForCurrentPackage entered");
        }

        public virtual async Task PrepareAsync()
        {
            // Starts the "RFU/DFU" trace that FinishInstallationAsync finishes, so a run started
            // here is closed there.
            _tracer.CreateAndStart("RFU/DFU", true);
            _tracer.Log("RFU/DFU",$"AbstractRfuInstallation.PrepareAsync");
            
            logger.Trace("PrepareAsync entered");
            // With no current package the label is null and Format receives a null side text.
            SetStatusText(new StringsIds("RFUInstallationStatusTitle1").Format(CurrentSideLabel?.Text));
        }

        public virtual async Task WriteAsync()
        {
            // Second of the three status titles; PrepareAsync and FinishInstallationAsync set the
            // first and third.
            logger.Trace("WriteAsync entered");
            SetStatusText(new StringsIds("RFUInstallationStatusTitle2").Format(CurrentSideLabel?.Text));
        }

        public virtual async Task FinishInstallationAsync()
        {
            logger.Trace("FinishInstallationAsync entered");
            // Sets the last status title before the trace started in PrepareAsync is logged and
            // finished.
            SetStatusText(new StringsIds("RFUInstallationStatusTitle3").Format(CurrentSideLabel?.Text));
            

            _tracer.Log("RFU/DFU",$"AbstractRfuInstallation.FinishInstallationAsync");

            _tracer.Finish("RFU/DFU");
        }

        public virtual async Task SetupWaitingForBootDialog()
        {
            logger.Trace("SetupWaitingForBootDialog entered");
            // When no post-install reboot applies, the page is left as it is.
            if (!ShouldPerformPostInstallationReboot())
            {
                return;
            }
            
            // The loading element is placed under the status message while the reboot is waited
            // for, and header fields are reassigned to this layout.
            ViewModel.PageElements.Reload(new PageElementViewModel[]
            {
                CreateHeaderTopSpace(),
                headerTitleElement = MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("RemoteOptimizationRFXInstallationLabelInstallUpdatePleaseWait")),
                headerMessageElement = MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds("RemoteOptimizationRFXInstallationLabelRebooting")),
                new DividerPageElementViewModel() { Height = 40, BackgroundColor = SharedThemeManager.LightTheme.Background },
                ConnectionProgressElement,
                statusMessageElement = MessagePageElementViewModel.CreateDefaultCenteredWithText(new StringsIds()),
                new LoadingViewModel {Message = new StringsIds()}
            });
            ShowProgress = false;
            
            // Both sides are set to Processing directly, whether or not each side has a package.
            connectionProgressElement.UpdateDisplay(HearingInstrumentSide.Left, HearingInstrumentState.Processing);
            connectionProgressElement.UpdateDisplay(HearingInstrumentSide.Right, HearingInstrumentState.Processing);
        }

        public virtual async Task PerformPostInstallationReboot()
        {
            logger.Trace("PerformPostInstallationReboot entered");
        }

        public virtual async Task PrepareRollbackAsync() 
        {
            logger.Trace("PrepareRollbackAsync entered");
            // Writes into whichever header elements the last layout assigned.
            SetHeaderText(new StringsIds("RFUInstallationFailedTitle"));
            SetHeaderMessage(new StringsIds("RFUInstallationFailedWithAttemptToRestoreBody"));
        }

        /// <summary>
        /// Rules: retrying is preferred while CanRetry holds. Otherwise a restore is chosen only
        /// when restores remain and a critical error has occurred, and anything else fails. Example
        /// with default limits and no user errors: after three counted retries CanRetry is false.
        /// The next call with a critical error sets IsRestoreStarted, which blocks retries for
        /// good, and raises "Restore" without counting. Later counted calls raise RestoreCount
        /// until it reaches 3, after which "Fail" is raised.
        /// </summary>
        public virtual void PerformRetry(bool increaseCount)
        {
            logger.Trace("PerformRetry entered");
            
            // Clear all page buttons
            ViewModel.Buttons.Clear();

            // prefer retrying over restoring.
            if (!CanRetry)
            {
                if (CanRestore)
                {
                    if (CriticalErrorHasOccurred)
                    {
                        // The first restore attempt is not counted; it only marks the restore as
                        // started.
                        if (!IsRestoreStarted)
                        {
                            IsRestoreStarted = true;
                            // Clearing user errors removes their offset from the restore budget.
                            // With RestoreCount 0 and two user errors, CanRestore would allow five
                            // attempts; after the reset it allows three.
                            UserErrorRetryCount = 0;
                        }
                        else if (increaseCount)
                        {
                            RestoreCount += 1;
                        }
                        Model.Evaluate(this, "Restore", true);
                    }
                    else
                    {
                        // Without a rollback-required error, running out of retries ends in
                        // failure even though restores remain.
                        Model.Evaluate(this, "Fail", true);
                    }
                }
                else
                {
                    Model.Evaluate(this, "Fail", true);
                }
            }
            else
            {
                // With increaseCount false, as from the Bluetooth ready check, the retry is free
                // and the count stays as it is.
                if (increaseCount)
                {
                    RetryCount += 1;
                }
                Model.Evaluate(this, "Retry", true);
            }
        }

        public virtual void ShowFailing()
        {
            logger.Trace("ShowFailing entered");
            // Fallback failing texts, shown by GeneralFailingAsync after it builds the failing
            // layout.
            SetHeaderText(new StringsIds("RFUInstallationFailedTitle"));
            SetHeaderMessage(new StringsIds("RFUInstallationFailedFallback"));
        }

        /// <summary>
        /// Call this when closing the active page. Clean up bluetooth failing to avoid problems with leakages.
        /// </summary>
        public void CleanupBluetoothFailing()
        {
            // Clears the reference through the ReadyCheck setter, which subscribes nothing for
            // null.
            ReadyCheck = null;
        }

        /// <summary>
        /// Shows a ReadyCheck element on the current page giving the user
        /// an option to activate bluetooth and continue. Retries after pressing ok.
        /// </summary>
        public virtual void BluetoothFailingAsync()
        {
            logger.Trace("BluetoothFailingAsync entered");
            // The ok callback retries with increaseCount false, so retries after fixing Bluetooth
            // do not use up the retry budget; AllowDisconnected lets the check be satisfied
            // without a connection.
            ReadyCheck = new ReadyCheckListViewModel(ViewModel.Footer, ()=>PerformRetry(false), ViewModel.PageElements) { AllowDisconnected = true };
            ReadyCheck.Refresh();
        }

        /// <summary>
        /// Every OK-state change to a not-all-ok state adds one user error, and each user error
        /// both lowers the effective retry and restore counts and moves toward the cancel option.
        /// </summary>
        private void ReadyCheck_OkStateChanged(object sender, EventArgs e)
        {
            var rc = sender as ReadyCheckListViewModel;
            
            if(rc == null)
            {
                return;
            }
            
            if (!rc.IsAllOk)
            {
                UserErrorRetryCount += 1;
            }

            AddCancelToCheckIfAllowed(rc);
        }

        /// <summary>
        /// Adds the cancel command only once the user-error limit is reached and only if none is
        /// set, so repeated events do not replace an existing command. With the default limit of 3,
        /// the third failed check adds it.
        /// </summary>
        private void AddCancelToCheckIfAllowed(ReadyCheckListViewModel chk)
        {
            if (UserErrorRetryCount >= MaxUserErrorRetryCount && chk.CancelButtonCommand == null)
            {
                chk.CancelButtonCommand = new MvxCommand(() =>
                {
                    ShowCancelDialog();
                });
            }
        }

        private void ShowCancelDialog()
        {
            // Both dialog commands write this captured flag, and the completion callback reads it
            // after the dialog closes. Only the confirm button leads to PerformUserCancellation;
            // the decline button leaves the installation running.
            bool cancel = false;
            void callback(DialogViewModel dlg)
            {
                if (cancel)
                {
                    PerformUserCancellation();
                }
            }

            var cancelCommand = new MvxCommand(() => { cancel = true; });
            var continueCommand = new MvxCommand(() => { cancel = false; });
            var cancelButtonLabels = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("RFXInstallationErrorAbortNotificationConfirmButtonText"), cancelCommand, isCloseButton: true),
                DialogViewModelInitArguments.CreateBoldButton(new StringsIds("RFXInstallationErrorAbortNotificationDeclineButtonText"), continueCommand, isCloseButton: true),
            };

            var helper = new ErrorDisplayHelper();
            // Both buttons are close buttons, so either one ends the dialog and triggers the
            // callback.
            DialogViewModel.ShowDialog(
                title: new StringsIds("RFXInstallationErrorAbortNotificationTitle"), 
                message: helper.CancelRfuInstallationMessage, 
                buttons: cancelButtonLabels,
                completionHandler: callback, 
                uitestid: UITestIDs.DialogBoxHiInstallationAbort
                );
        }

        protected void PerformUserCancellation()
        {
            // Clear all page buttons
            ViewModel.Buttons.Clear();
            // Setting RestoreFailed makes SetFailedStatus report ConcludedFailed and makes
            // CreateErrorElements pick the contact texts.
            RestoreFailed = true;

            Model.Evaluate(this, "UserCancelled", true);
        }

        protected ToolbarButtonViewModel CreateStandardButton(PageButtonCommand cmd, StringsIds text, Alignment alignment)
        {
            FontStyle fontStyle;
            // Left and Right get their own font styles; any other alignment uses the center style.
            switch (alignment)
            {
                case Alignment.Left:
                    fontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActiveLeft;
                    break;

                case Alignment.Right:
                    fontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActiveRight;
                    break;

                default:
                    fontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActiveCenter;
                    break;
            }

            var label = new LabelViewModel { FontStyle = fontStyle, Text = text };
            return new ToolbarButtonViewModel
            {
                ButtonType = ToolbarButtonType.Standard,
                Click = cmd,
                HorizontalAlignment = alignment,
                Label = label,
            };
        }

        protected ToolbarButtonViewModel CreateCancelButton(PageButtonCommand cmd)
        {
            // Icon-only cancel button, always right-aligned; the caller supplies the command.
            var icon = new IconViewModel { IconName = "icon_close_m", NormalColor = SharedThemeManager.LightTheme.Element };
            return new ToolbarButtonViewModel
            {
                ButtonType = ToolbarButtonType.Cancel,
                Click = cmd,
                HorizontalAlignment = Alignment.Right,
                Icon = icon,
            };
        }

        public virtual async Task CertificateFailingAsync()
        {
            logger.Trace("CertificateFailingAsync entered");
            // Certificate failures get no special handling in this class and follow the general
            // path.
            await GeneralFailingAsync();
        }

        public virtual async Task GeneralFailingAsync()
        {
            logger.Trace("GeneralFailingAsync entered");
            // The ViewModel.Buttons are filled when the page is initialized a little after this method is
            await Task.Delay(200);

            // Shows the failing page, waits RetryWaitIntervalInSeconds (15 gives 15000 ms), then
            // lets PerformRetry choose again. That choice can still be "Fail", for example when
            // only restores remain but no critical error occurred.
            if (CanRetry || CanRestore)
            {
                CreateFailingUIElements();
                ShowFailing();

                await Task.Delay(RetryWaitIntervalInSeconds * 1000);

                PerformRetry(true);
            }
            else
            {
                Model.Evaluate(this, "Fail", true);
            }
        }

        /// <summary>
        /// Only the three counters are reset; IsRestoreStarted, RestoreFailed and
        /// CriticalErrorHasOccurred keep their values.
        /// </summary>
        public virtual void ResetRetryCount()
        {
            logger.Trace("ResetRetryCount entered");
            RetryCount = 0;
            UserErrorRetryCount = 0;
            RestoreCount = 0;
        }

        public virtual void HandleSystemNotFullyConnected()
        {
            logger.Trace("HandleSystemNotFullyConnected entered");
            
            var chkTitle = new StringsIds("RFXInstallationErrorNoConnectionHeader");
            
            var image = "checkpoint_connection";

            var headerText = new StringsIds("RFXInstallationErrorNoConnectionTitle");
            var bodyText = new StringsIds("RFXInstallationErrorNoConnectionBody");
            
            // Replaces the page content only; no event is raised and footer buttons are left
            // unchanged. The two empty header messages at the top act as spacing.
            ViewModel.PageElements.Reload(new PageElementViewModel[]
            {
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
                MessagePageElementViewModel.CreateHeaderWithText(chkTitle),
                ImagePageElementViewModel.CreateWithImage(image),
                MessagePageElementViewModel.CreateDefaultCenteredWithText(headerText),
                MessagePageElementViewModel.CreateDefaultCenteredWithText(bodyText),
            });
        }
    
        public virtual void HandleBatteryFailure()
        {
            logger.Trace("HandleBatteryFailure entered");
            // With no retries left, no dialog is shown: after a 200 ms wait the "Abort" event is
            // raised, and the method returns without waiting for it.
            if (!CanRetry)
            {
                var task = new Action(async () =>
                {
                    await Task.Delay(200);
                    Model.Evaluate(this, "Abort", true);
                });
                task();
                return;
            }

            
            ShowProgress = false;

            // Runs when the dialog closes and waits 5 seconds before a counted retry, so each
            // battery prompt uses up one retry.
            async void Callback(DialogViewModel dlg)
            {
                await Task.Delay(5000);
                PerformRetry(true);
            }

            // The button command is empty on purpose; the retry comes from the completion
            // callback.
            var retryContinueCommand = new MvxCommand(() => { });
            var retryButtonLabels = new List<DialogButtonViewModel>()
            {
                DialogViewModelInitArguments.CreateBoldButton(new StringsIds("RemoteOptimizationRFXInstallationRetryButtonText"), retryContinueCommand, isCloseButton: true)
            };

            // Title and body switch between binaural and single texts on the package count.
            DialogViewModel.ShowDialog(
                title: IsBinaural? new StringsIds("RFUInstallationNotificationReplaceBatteriesTitle") : new StringsIds("RFUInstallationNotificationReplaceBatteriesTitleSingle"),
                message: IsBinaural ? new StringsIds("RFUInstallationNotificationReplaceBatteriesBody") : new StringsIds("RFUInstallationNotificationReplaceBatteriesBodySingle"),
                buttons: retryButtonLabels,
                completionHandler: Callback, 
                uitestid: UITestIDs.DialogBoxHiBatteriesLow);
        }
    
        public void SetAbortedStatus()
        {
            logger.Trace("SetAbortedStatus entered");
            // Aborted is used on the battery path; ShowAbortedBattery builds the matching page.
            CloudStatus = RfuInstallationStatus.Aborted;
        }
    
        public void ShowAbortedBattery()
        {
            // Forces the battery error texts whatever Error holds, and hides progress without
            // changing the footer buttons.
            var elements = CreateErrorElements(ErrorElementsType.BatteryFailure_6F);
            ShowProgress = false;
            ViewModel.PageElements.Reload(elements);
        }
    
        /// <summary>
        /// This and the three setters below go through UpdateElementText, so they do nothing until
        /// a layout has assigned the matching element.
        /// </summary>
        protected void SetHeaderText(StringsIds text)
        {
            UpdateElementText(HeaderTitleElement, text);
        }

        protected void SetHeaderMessage(StringsIds text)
        {
            UpdateElementText(HeaderMessageElement, text);
        }

        protected void SetStatusText(StringsIds text)
        {
            UpdateElementText(StatusMessageElement, text);
        }

        protected void SetEstimatedTimeRemainingText(StringsIds text)
        {
            UpdateElementText(EstimatedRemainingMessageElement, text);
        }

        protected void DisplayProgress(int progress, int estimatedRemainingSeconds)
        {
            // When progress is hidden, neither the progress value nor the time text is updated.
            if (!ShowProgress)
            {
                return;

            }
            var status = ConnectionProgressElement.ConnectionStatus;
            
            status.Progress = progress;
            RosStylingHelper.UpdateStatusText(status);

            // Whole minutes rounded down: 150 seconds gives (150 - 30) / 60 = 2. Under 60 seconds
            // the less-than text is used, from 60 to 89 the singular text, and from 90 up the
            // plural text with minutes, so 100 seconds shows the plural text with 1.
            var minutes = (estimatedRemainingSeconds - estimatedRemainingSeconds%60) / 60;
            if (estimatedRemainingSeconds < 60)
            {
                SetEstimatedTimeRemainingText(new StringsIds("RFUInstallationTimeRemainingSingularLessThan"));
            }
            else if (estimatedRemainingSeconds < 90)
            {
                SetEstimatedTimeRemainingText(new StringsIds("RFUInstallationTimeRemainingSingular"));
            }
            else
            {
                SetEstimatedTimeRemainingText(new StringsIds("RFUInstallationTimeRemainingPlural").Format(minutes));
            }
        }

        protected static PageElementViewModel CreateHeaderTopSpace()
        {
            // Thin strip in the header background color, drawn outside the normal indentation,
            // placed at the top of most layouts.
            return new DividerPageElementViewModel
            {
                BackgroundColor = RosStylingHelper.MessageTitleBackgroundColor,
                Height = 8,
                IndentationLevel = -1,
            };
        }

        /// <summary>
        /// The event is raised before the page's own close command runs, so the state machine sees
        /// the close first; a null original command is skipped.
        /// </summary>
        protected ToolbarButtonViewModel CreateCloseButton(string eventName)
        {
            var button = ViewModel.CreateCloseButton();

            // Clear the nav button click command since we want to close differently
            var cmd = button.Click;
            button.Click = new SimplePageButtonCommand(_ =>
            {
                Model.Evaluate(this, eventName, true);
                
                if (cmd != null)
                {
                    cmd.Execute();
                }
            }, _ => true);
            return button;
        }

        /// <summary>
        /// Maps idle statuses to event names for the state machine; two Bluetooth statuses share
        /// "BluetoothFail", two certificate or signature statuses share "CertificateFail", and any
        /// status not listed gives "Fail".
        /// </summary>
        public string GetEventNameFromException(FirmwareUpdateException fwEx)
        {
            switch (fwEx.IdleStatus)
            {
                case FirmwareUpdateManagerFirmwareUpdateIdleStatus.BluetoothPeriphialIsDisabled:
                case FirmwareUpdateManagerFirmwareUpdateIdleStatus.BluetoothNotFound:
                    return "BluetoothFail";
                case FirmwareUpdateManagerFirmwareUpdateIdleStatus.CertificateUpdateFailed:
                case FirmwareUpdateManagerFirmwareUpdateIdleStatus.CannotWriteSignature:
                    return "CertificateFail";
                case FirmwareUpdateManagerFirmwareUpdateIdleStatus.BatteryLevelCriticallyLow:
                    return "BatteryFail";
                case FirmwareUpdateManagerFirmwareUpdateIdleStatus.SystemNotFullyConnected:
                    return "SystemNotFullyConnected";
                default: 
                    return "Fail";
            }
        }

        private void UpdateElementText(MessagePageElementViewModel element, StringsIds text)
        {
            // A missing element is skipped silently, which lets text setters run before any layout
            // exists.
            if(element == null)
            {
                return;
            }
            
            // The label is read, changed and written back through the Message setter instead of
            // being changed in place.
            var label = element.Message;
            label.Text = text;
            element.Message = label;
        }
        
        /// <summary>
        /// Same structure as the failing layout, but the header and status fields created here are
        /// what the Set...Text helpers update during installation.
        /// </summary>
        private PageElementViewModel[] CreateInstallationElements()
        {
            return new PageElementViewModel[] {
                CreateHeaderTopSpace(),
                headerTitleElement = MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("RemoteOptimizationRFXInstallationLabelInstallUpdatePleaseWait")),
                headerMessageElement = MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds("RemoteOptimizationRFXInstallationLabelInstallUpdateNextStep")),
                ConnectionProgressElement,
                new DividerPageElementViewModel() { Height = 90, BackgroundColor = SharedThemeManager.LightTheme.Background },
                statusMessageElement = MessagePageElementViewModel.CreateDefaultCenteredWithText(new StringsIds()),
                new DividerPageElementViewModel() { Height = 8, BackgroundColor = SharedThemeManager.LightTheme.Background },
                estimatedRemainingMessageElement = MessagePageElementViewModel.CreateDefaultCenteredWithText(new StringsIds()),
            };
        }

        private PageElementViewModel[] CreateInstallTipsElements()
        {
            // && binds tighter than ||, so the prepare title is used when a recovery start index
            // is set, when the current side is left, or when a right package is first. Example: no
            // recovery, right package at index 1, so the condition is false, its negation true,
            // and "RFUInstallationLeftSucceeded" is chosen.
            StringsIds title = null; 
            if (!(StateData.RecoveryStartIndex > 0 || 
            (CurrentPackage?.HearingInstrument?.EarSide == Earside.Left || 
            CurrentPackageIndex == 0 && CurrentPackage?.HearingInstrument?.EarSide == Earside.Right)))
                title = new StringsIds("RFUInstallationLeftSucceeded");
            else
                title = new StringsIds("RFUInstallationTitlePrepare");
                
            
            return new PageElementViewModel[] {
                CreateHeaderTopSpace(), 
                headerTitleElement = MessagePageElementViewModel.CreateCaptionHeaderWithText(title),
                headerMessageElement = MessagePageElementViewModel.CreateHeaderMessageWithText(
                    CurrentPackage?.HearingInstrument?.EarSide == Earside.Left ? new StringsIds("RFUInstallationBodyPrepare") : new StringsIds("RFUInstallationTitleRightInstall")),
                new DividerPageElementViewModel() {Height = 14, BackgroundColor = SharedThemeManager.LightTheme.Background},
                MessagePageElementViewModel.CreateDefaultCenteredWithText(new StringsIds("EntryflowPrepareRebootTitle").Format(CurrentSideLabel?.Text)),
                ImagePageElementViewModel.CreateWithImage("place_near_mobile"),
                new DividerPageElementViewModel() { Height = 5, BackgroundColor = SharedThemeManager.LightTheme.Background, IndentationLevel = -1 },
                MessagePageElementViewModelExtensions.Bolded(MessagePageElementViewModel.CreateDefaultCenteredWithText(new StringsIds("ROSInstallNewFittingPlaceFreshBatteriesSingle"))),
            };
        }

        /// <summary>
        /// Yielded lazily, so CurrentPackageIndex is read when the footer enumerates the buttons.
        /// The install button raises "ShowingInstallTipsCompleted".
        /// </summary>
        private IEnumerable<ToolbarButtonViewModel> CreateInstallTipsButtons()
        {
            yield return new ToolbarButtonViewModel
            {
                ButtonType = ToolbarButtonType.Standard, 
                Click = new SimplePageButtonCommand(_ =>
                {
                    Model.Evaluate(this, "ShowingInstallTipsCompleted", true);
                }, _ => true),
                HorizontalAlignment = Alignment.Center,
                Label = new LabelViewModel
                {
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActiveCenter,
                        Text = new StringsIds("RemoteOptimizationRFXInstallationButtonInstall"),
                },
            };
            
            // Only show cancel on the first package
            if (CurrentPackageIndex == 0)
            {
                yield return ViewModel.CreateCancelButton();
            }
        }
        
        private PageElementViewModel[] CreateErrorElements(ErrorElementsType type = ErrorElementsType.None)
        {
            var headerText = new StringsIds("RFUInstallationFailedTitle");
            
            // The center icon becomes the error icon before any texts are chosen, in every branch.
            UpdateCenterIcon(CreateErrorIcon());
            StringsIds headerMessageText;
            StringsIds secondaryHeaderMessageText;
            StringsIds secondaryHeaderMessageBody;
            
            // A failed restore, including a user cancellation, takes priority over every other
            // error text.
            if (RestoreFailed)
            {
                headerMessageText = new StringsIds("RFUInstallationFailedText2").Format(CurrentSideLabel.Text);
                secondaryHeaderMessageText = new StringsIds("RFUUltimateErrorContactHCPLabel");
                secondaryHeaderMessageBody = IsBinaural ?
                    new StringsIds("RFUInstructionsHCPContact") : new StringsIds("RFUInstructionsHCPContactSingle");
            }
            else
            {
                // The battery texts apply when forced by the caller, or when a non-critical error
                // is a critically low battery.
                if (type == ErrorElementsType.BatteryFailure_6F || (!CriticalErrorHasOccurred && Error != null && FirmwareUpdateError != null && FirmwareUpdateError.IdleStatus == FirmwareUpdateManagerFirmwareUpdateIdleStatus.BatteryLevelCriticallyLow))
                {
                    headerMessageText = new StringsIds("RFUInstallationResumeUnsuccessfulBody1");
                    secondaryHeaderMessageText = IsBinaural ?
                        new StringsIds("RFUInstallationErrorRestartHA") : new StringsIds("RFUInstallationErrorRestartHASingle");
                    secondaryHeaderMessageBody = IsBinaural ?
                    new StringsIds("RFUInstallationErrorAllNormalText") : new StringsIds("RFUInstallationErrorAllNormalTextSingle");
                }
                else if (Error != null && FirmwareUpdateError != null && FirmwareUpdateError.IdleStatus == FirmwareUpdateManagerFirmwareUpdateIdleStatus.CannotWriteSignature)
                {
                    headerMessageText = new StringsIds("RFUInstallationFailedText");
                    secondaryHeaderMessageText = new StringsIds("CompatibilityHeader2");
                    secondaryHeaderMessageBody = IsBinaural ?
                        new StringsIds("RFUInstallationFailedGN") : new StringsIds("RFUInstallationFailedGNSingle");
                }
                else if (CurrentPackageIndex > 0)
                {
                    headerMessageText = new StringsIds("RFUInstructionsOldVersionErrorText");
                    secondaryHeaderMessageText =new StringsIds("RFUUltimateErrorContactHCPLabel");
                    secondaryHeaderMessageBody = IsBinaural ?
                    new StringsIds("RFUInstructionsHCPContact") :new StringsIds("RFUInstructionsHCPContactSingle");
                }
                else
                {
                    // Fallback branch: both sides are reset to Unknown without a tint and Success
                    // is cleared, undoing the check state UpdateCenterIcon set above.
                    headerMessageText = new StringsIds("RFUInstallationFailedText");
                    secondaryHeaderMessageText =new StringsIds("CompatibilityHeader2");
                    secondaryHeaderMessageBody = IsBinaural ? 
                        new StringsIds("RFUInstallationFailedWithSuccessfulRollbackBodyText") : new StringsIds("RFUInstallationFailedWithSuccessfulRollbackBodyTextSingle");
                    SetConnectionStatus(HearingInstrumentState.Unknown, HearingInstrumentState.Unknown, tintCurrent: false);
                    connectionProgressElement.ConnectionStatus.Success = false;
                }

                
            }

            // The shared progress element sits between the main header and the secondary header,
            // and the header fields are reassigned to this layout.
            var elements = new PageElementViewModel[] {
                CreateHeaderTopSpace(),
                headerTitleElement = MessagePageElementViewModel.CreateCaptionHeaderWithText(headerText),
                headerMessageElement = MessagePageElementViewModel.CreateHeaderMessageWithText(headerMessageText),
                connectionProgressElement,
                new DividerPageElementViewModel() { Height = 8, BackgroundColor = SharedThemeManager.LightTheme.Background, IndentationLevel = -1 },
                CreateHeaderTopSpace(),
                MessagePageElementViewModel.CreateCaptionHeaderWithText(secondaryHeaderMessageText),
                MessagePageElementViewModel.CreateHeaderMessageWithText(secondaryHeaderMessageBody),
            };
            
            return elements;
        }

        /// <summary>
        /// Walks all packages and updates each side by its ear side. Only the package at
        /// CurrentPackageIndex gets activeState and the optional brand tint; the others get
        /// otherState untinted. With Left and Right and index 1, right becomes active. With an
        /// index outside the array, every side gets otherState.
        /// </summary>
        protected void SetConnectionStatus(HearingInstrumentState activeState, HearingInstrumentState otherState, bool tintCurrent = true)
        {
            logger.Trace("Setting active state to {0} and other to {1}", activeState, otherState);
            PelnoDor? tint = null;
            
            if (tintCurrent)
            {
                tint = SharedThemeManager.LightTheme.Brand;
            }

            for (int i = 0; i < packages.Length; ++i)
            {
                var package = packages[i];
                if (i == CurrentPackageIndex)
                {
                    connectionProgressElement.UpdateDisplay(package.HearingInstrument.EarSide == Earside.Left ? HearingInstrumentSide.Left : HearingInstrumentSide.Right, activeState, tint);
                }
                else
                {
                    connectionProgressElement.UpdateDisplay(package.HearingInstrument.EarSide == Earside.Left ? HearingInstrumentSide.Left : HearingInstrumentSide.Right, otherState);
                }
            }
        }

        protected static IconViewModel CreateSuccessIcon()
        {
            return new IconViewModel { IconName = "con_middle_person_check", NormalColor = SharedThemeManager.LightTheme.Success };
        }

        protected static IconViewModel CreateErrorIcon()
        {
            return new IconViewModel { IconName = "con_middle_fail", NormalColor = SharedThemeManager.LightTheme.Alert };
        }

        protected bool ShouldPerformPostInstallationReboot()
        {
            // Both the hearing model and the persistence manager come from the IoC singletons at
            // each call.
            var hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
            var mfiChecker = new Mfi2Checker(Mvx.IoCProvider.GetSingleton<Persistence.IPersistenceManager>(), hearingModel);
            // The reboot applies only when every check passes: an Mfi2 phone, a binaural
            // configuration, not bimodal, and at least one instrument for which IsAtLeastDooku3 is
            // false. Any failed check returns false at once.
            if (!mfiChecker.HasMfi2EnabledPhone())
            {
                return false;
            }

            if (hearingModel.CurrentHearingSystem.Configuration != HearingSystemConfiguration.Binaural)
            {
                return false;
            }

            if (mfiChecker.IsBimodal())
            {
                return false;
            }

            if (hearingModel.CurrentHearingSystem.Instruments.All(x => x.Info.IsAtLeastDooku3))
            {
                return false;
            }

            return true;
        }
    }
}
