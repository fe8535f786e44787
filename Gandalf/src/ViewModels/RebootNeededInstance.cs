/*
 * Abstract base for the object that a reboot-needed state machine drives: each public Display or
 * Report method is an action the machine calls, and each one rebuilds the shared Page and its
 * footer. Events such as "ScanningSucceeded" or "ReadyCheckCancelled" go back through SM.Evaluate
 * from button clicks, dialog closes, timers or a polling loop. Every action first calls
 * VerifyCanPerformOperations, so Page must be assigned before the machine runs and the instance
 * must not be disposed. IsDisplayingReadyCheck is shared state: the intro, waiting and found
 * screens clear it, the cancel-confirm screens set it, and PerformReadyCheckAsync skips building a
 * new ready check while it is set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Statemachine.Runtime;
using CyveZo.App.Common.Statemachine.Model;

namespace Gandalf.ViewModels
{
    /// <summary>
    /// Derived types supply only CancelDialogMessage and may override any virtual action; after
    /// Dispose, every action throws ObjectDisposedException.
    /// </summary>
    public abstract class RebootNeededInstance : StateMachineInstance<RebootNeededInstance>, IDisposable
    {
        #region Fields
        private static readonly CyveZo.App.Common.Logging.ILogger logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<RebootNeededInstance>();
        /// <summary>
        /// Theme values are read once when the type is initialized, so all instances share the
        /// values that existed at that moment.
        /// </summary>
        protected static readonly PelnoDor HeaderSpaceBackgroundColor = SharedThemeManager.LightTheme.Background;
        protected static readonly FontStyle CenteredCaptionHeader = SharedThemeManager.LightTheme.FontStyles.CaptionHeaderLeft.Bolded().Aligned(Alignment.Center);
        
        /// <summary>
        /// Set once by Dispose(bool) and never cleared; VerifyNotDisposed reads it before every
        /// action.
        /// </summary>
        private bool isDisposed;

        protected const float HeaderSpaceHeight = 8;
        #endregion Fields

        #region Ctor
        /// <summary>
        /// Page is not set here and must be assigned before any action runs. The paired-instrument
        /// count is taken once here, so later pairing changes do not affect which texts the screens
        /// choose.
        /// </summary>
        public RebootNeededInstance(RebootNeededStateMachine sm)
        {
            SM = sm;
            hearingModel = MvvmCross.Mvx.IoCProvider.GetSingleton<CyveZo.App.Model.IHearingModel>();
            PairedHiCount = hearingModel.CurrentHearingSystem.GetPairedHearingInstruments().Count;
        }
        #endregion Ctor

        #region Abstract members

        /// <summary>
        /// Shown by all three confirm-cancel actions as the body of the abort dialog.
        /// </summary>
        protected abstract StringsIds CancelDialogMessage { get; }

        #endregion Abstract members

        #region Public properties

        /// <summary>
        /// Gets or sets the max number of retries when ready check fails.
        /// </summary>
        public int MaxNumberOfRetries { get; set; } = 3;

        /// <summary>
        /// Gets the state machine instance have used.
        /// </summary>
        public RebootNeededStateMachine SM { get; private set; }
        /// <summary>
        /// Gets or sets the PageViewModel for where to draw the state.
        /// </summary>
        public Gandalf.ViewModels.Common.Pages.PageViewModelBase Page { get; set; }

        /// <summary>
        /// Gets the number of retries for the current part of the value.
        /// </summary>
        public int CurrentNumberOfRetries { get; protected set; } = 0;

        /// <summary>
        /// Gets a value indicating whether new attempts should be allowed.
        /// </summary>
        public bool CanRetry
        {
            // With the default MaxNumberOfRetries of 3, this is true while the count is 0, 1 or 2,
            // and becomes false after the third IncrementFailureCount call.
            get { return CurrentNumberOfRetries < MaxNumberOfRetries; }
        }

        #endregion Public properties

        #region Protected properties

        protected Common.FooterViewModel Footer
        {
            get { return Page.Footer; }
        }

        /// <summary>
        /// Values below 2 select the singular string ids in the element builders; for example, 1 or
        /// 0 gives the "Single" texts and 2 gives the plural ones.
        /// </summary>
        protected int PairedHiCount { get; set; }
        
        protected ReadyCheckListViewModel ReadyCheck
        {
            get { return readyCheck; }
            set { readyCheck = value; }
        }
        private ReadyCheckListViewModel readyCheck = null;

        /// <summary>
        /// While true, PerformReadyCheckAsync returns early instead of building a new
        /// ReadyCheckListViewModel.
        /// </summary>
        protected bool IsDisplayingReadyCheck { get; set; } = false;

        #endregion Protected properties

        #region Private and Public properties

        private CyveZo.App.Model.IHearingModel hearingModel = null;
        /// <summary>
        /// Evaluated on every read, so the clip depends on whether any instrument in the current
        /// hearing system supports battery charging at the moment the intro is built.
        /// </summary>
        public string RebootVideo
        {
            get
            {
                if (hearingModel.CurrentHearingSystem.Instruments.Any(x => x.BatteryChargingSupported))
                {
                    return "rhi_reboot_trusted";
                };
                return "hi_reboot_trusted";
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Shows the Intro illustration, explanation and Menu on the current Page.
        /// </summary>
        public virtual void DisplayIntro()
        {
            VerifyCanPerformOperations();
            // Cleared so that a ready check started later in the flow is not skipped.
            IsDisplayingReadyCheck = false;
            Page.Reload(CreateIntroElements());


            // The cancel button raises "RebootCancelled" and the continue button raises
            // "WaitingToStartCompleted"; the machine decides what follows.
            Footer.ButtonList.Reload(new[] { CreateCancelButton("RebootCancelled"),
                CreateToolbarButton(new StringsIds("EntryflowButtonContinue"), "WaitingToStartCompleted") });
        }

        /// <summary>
        /// Waits for the hearing instruments to connect.
        /// </summary>
        /// <remarks>
        /// It will either be ScanningSucceeded or ScanningFailed
        /// </remarks>
        public virtual void DisplayWaitingForHearingAids()
        {
            VerifyCanPerformOperations();
            IsDisplayingReadyCheck = false;
            // The footer is emptied so that no button can raise an event while the scan runs; the
            // flow resumes only through the scan result.
            Footer.ButtonList.Clear();

            Page.Reload(CreateWaitingForHearingAidsElements());

            // The continuation is scheduled on the synchronization context current at the call, so
            // SM.Evaluate runs there. TaskScheduler.FromCurrentSynchronizationContext throws if
            // the calling thread has no such context.
            ScanForHIsAsync().ContinueWith(
t =>
{
    // True when the system reported full connection within the polling window of ScanForHIsAsync.
    if (t.Result)
    {
        logger.Trace("HIs found");
        SM.Evaluate(this,"ScanningSucceeded");
    }
    else
    {
        logger.Trace("HIs not found");
        SM.Evaluate(this, "ScanningFailed");
    }
},
    TaskScheduler.FromCurrentSynchronizationContext());
        }

        public virtual void DisplayHearingAidsFound()
        {
            VerifyCanPerformOperations();
            IsDisplayingReadyCheck = false;
            Footer.ButtonList.Clear();
            Page.Reload(CreateHearingAidsFoundElements());

            // After a fixed 5 seconds, "RebootCompleted" is raised with no user input, because the
            // footer was just cleared.
            Task.Delay(5000).ContinueWith(
                t => SM.Evaluate(this, "RebootCompleted"),
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        public virtual async Task DisplaySuccessReadyCheck()
        {
            VerifyCanPerformOperations();
            // The page gets 200 ms before the ready check is built. The returned task completes
            // once PerformReadyCheckAsync returns, since that method runs synchronously.
            await Task.Delay(200);
            PerformReadyCheckAsync();
        }
        /// <summary>
        /// Same as DisplaySuccessReadyCheck; the two exist as separate actions, so the machine can
        /// reach the ready check from either outcome.
        /// </summary>
        public virtual async Task DisplayFailureReadyCheck()
        {
            VerifyCanPerformOperations();
            await Task.Delay(200);
            PerformReadyCheckAsync();
        }

        /// <summary>
        /// The count is not capped here; callers use CanRetry to stop once it reaches
        /// MaxNumberOfRetries.
        /// </summary>
        public virtual void IncrementFailureCount()
        {
            VerifyCanPerformOperations();
            this.CurrentNumberOfRetries++;
        }


        /// <summary>
        /// The three Report actions only validate state here; anything more comes from overrides.
        /// </summary>
        public virtual void ReportSucceeded()
        {
            VerifyCanPerformOperations();
        }

        public virtual void ReportCancelled()
        {
            VerifyCanPerformOperations();
        }

        public virtual void ReportFailed()
        {
            VerifyCanPerformOperations();

        }

        public virtual void DisplayConfirmCancelReadyCheck()
        {
            VerifyCanPerformOperations();
            // Set before the dialog opens, so that if the machine returns to a ready-check action
            // after "CancelAborted", the existing ready check is kept rather than rebuilt.
            IsDisplayingReadyCheck = true;
            DisplayCancelConfirmation(CancelDialogMessage);
        }
        public virtual void DisplayConfirmCancelSuccessReadyCheck()
        {
            VerifyCanPerformOperations();
            IsDisplayingReadyCheck = true;
            DisplayCancelConfirmation(CancelDialogMessage);
        }
        public virtual void DisplayConfirmCancelReboot()
        {
            VerifyCanPerformOperations();
            // No ReadyCheck is being displayed
            DisplayCancelConfirmation(CancelDialogMessage);
        }


        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// The disposed check comes first because Dispose nulls Page; a disposed instance therefore
        /// reports ObjectDisposedException instead of the null-Page InvalidOperationException.
        /// </summary>
        protected void VerifyCanPerformOperations( )
        {
            VerifyNotDisposed();
            VerifyHasPage();
        }

        protected void VerifyNotDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(
                    GetType().FullName,
                    "The instance has been disposed and cannot be used");
            }
        }
        protected void VerifyHasPage()
        {
            if (Page == null)
            {
                throw new InvalidOperationException(
                    "This instance cannot perform operations when Page is set to null");
            }
        }

        /// <summary>
        /// A lazy iterator whose elements are created when Page.Reload enumerates it. It yields the
        /// title block, the reboot animation, a 16-unit spacer, the centered caption and another
        /// spacer.
        /// </summary>
        protected System.Collections.Generic.IEnumerable<Common.Pages.PageElementViewModel> CreateIntroElements()
        {
            // For PairedHiCount 1, both texts are the "Single" variants; for 2 or more, both are
            // the plural variants.
            var captionText = (PairedHiCount  < 2) ? new StringsIds("RFUInstallationResumeLabelRestartHaSingle") : new StringsIds("RFUInstallationResumeLabelRestartHA");
            var subHeaderText = (PairedHiCount < 2) ? new StringsIds("RFUInstallationResumeRestartHearingAidSingle") : new StringsIds("RFUInstallationResumeRestartHearingAids");


            foreach (var item in CreateTitleElement(
                new StringsIds("RemoteOptimizationRFXInstallationLabelTitleInstallUpdateWentWrong"),
                subHeaderText))
            {
                yield return item;
            }

          yield return new Common.Pages.RebootAnimationPageElementViewModel
            {
                CardColor = SharedThemeManager.LightTheme.Background,
                VideoClip = RebootVideo
            };

            yield return CreateSpace(
                HeaderSpaceBackgroundColor,
                16);
            yield return new Common.Pages.ParagraphPageElementViewModel(
                captionText,
                CenteredCaptionHeader)
            {
                BackgroundColor = SharedThemeManager.LightTheme.Background
            };
            yield return CreateSpace(
                SharedThemeManager.LightTheme.Background,
                16);

        }


        /// <summary>
        /// Yields the title block, a fixed image card, the centered caption and a spinner; the
        /// wording follows the same singular/plural rule as the intro.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Common.Pages.PageElementViewModel> CreateWaitingForHearingAidsElements()
        {
            var subHeaderText = (PairedHiCount < 2) ? new StringsIds("RFUInstallationResumeTextWaitingSingle") : new StringsIds("RFUInstallationResumeTextWaiting");
            var captionText = (PairedHiCount < 2) ? new StringsIds("GCConnecting3BHeaderSingle") : new StringsIds("GCConnecting3BHeader");

            foreach (var item in CreateTitleElement(
                new StringsIds("RemoteOptimizationRFXInstallationLabelTitleInstallUpdateWentWrong"),
                subHeaderText))
            {
                yield return item;
            }
    

            yield return new Common.Pages.CardImagePageElementViewModel
            {
                Image = new Gandalf.ViewModels.Common.IconViewModel
                {
                    IconName = "atrusted_animation00",
                    NormalColor = PelnoDor.Empty
                },
                CardColor = SharedThemeManager.LightTheme.Background
            };
            yield return new Common.Pages.ParagraphPageElementViewModel(
                captionText,
                CenteredCaptionHeader)
            {
                BackgroundColor = SharedThemeManager.LightTheme.Background
            };

            yield return new Common.Pages.AnimatedSpinnerPageElementViewModel();
        }


        /// <summary>
        /// Only the subheader depends on PairedHiCount; the centered paragraph uses one fixed
        /// string for any count.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Common.Pages.PageElementViewModel> CreateHearingAidsFoundElements()
        {
            var subHeaderText = (PairedHiCount < 2) ? new StringsIds("RFUInstallationResumeLabelHAIFoundSingle") : new StringsIds("RFUInstallationResumeLabelHAIFound");


            foreach (var item in CreateTitleElement(
                new StringsIds("RemoteOptimizationRFXInstallationLabelTitleInstallUpdateWentWrong"),
                subHeaderText))
            {
                yield return item;
            }

            yield return new Common.Pages.CardImagePageElementViewModel
            {
                Image = new Common.IconViewModel
                {
                    IconName = "pairing_found01",
                    NormalColor = PelnoDor.Empty
                },
                CardColor = SharedThemeManager.LightTheme.Background
            };
            yield return new Common.Pages.ParagraphPageElementViewModel(
                new StringsIds("RFUInstallationFailedRestart"),
                CenteredCaptionHeader)
            {
                BackgroundColor = SharedThemeManager.LightTheme.Background
            };

            yield return new Common.Pages.AnimatedSpinnerPageElementViewModel();
        }

        /// <summary>
        /// Yields four elements without a usable subtitle and six with one. A null subtitle, or one
        /// whose text is empty or whitespace, gets no blank line and no subtitle line.
        /// </summary>
        protected System.Collections.Generic.IEnumerable<Common.Pages.PageElementViewModel> CreateTitleElement(StringsIds title, StringsIds subTitle = null)
        {
            // To have the text start on the same height always, we add some invisible lines
            yield return Common.Pages.MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds());
            yield return Common.Pages.MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds());
            yield return Common.Pages.MessagePageElementViewModel.CreateHeaderWithText(title);
            yield return Common.Pages.MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds());
            // Both the null check and the text check are needed, because subTitle defaults to null
            // and a present StringsIds can still resolve to blank text.
            if (subTitle != null && !string.IsNullOrWhiteSpace(subTitle.Text))
            {
                yield return Common.Pages.MessagePageElementViewModel.CreateDefaultCenteredWithText(new StringsIds());
                yield return Common.Pages.MessagePageElementViewModel.CreateDefaultCenteredWithText(subTitle);
            }
        }


        /// <summary>
        /// Builds a divider used as a vertical gap of the given height and background in the
        /// element lists.
        /// </summary>
        private static Common.Pages.PageElementViewModel CreateSpace(PelnoDor background, float height)
        {
            return new Common.Pages.DividerPageElementViewModel
            {
                BackgroundColor = background,
                Height = height,
                IndentationLevel = -1f
            };
        }

        /// <summary>
        /// The click always evaluates the given event on this instance; the can-execute predicate
        /// is always true, so the button is never disabled.
        /// </summary>
        protected Common.ToolbarButtonViewModel CreateCancelButton(string eventName)
        {
            return new Common.ToolbarButtonViewModel
            {
                ButtonType = Common.ToolbarButtonType.Cancel,
                Click = new Common.Pages.SimplePageButtonCommand(
                    obj => SM.Evaluate(this, eventName), obj => true),
                HorizontalAlignment = Alignment.Right,
                Icon = new Common.IconViewModel
                {
                    IconName = "icon_close_m",
                    NormalColor = SharedThemeManager.LightTheme.Element
                },
                IconHorizontalAlignment = Alignment.Center
            };
        }

        /// <summary>
        /// Like CreateCancelButton, but a centered standard button that shows a text label instead
        /// of an icon.
        /// </summary>
        protected Common.ToolbarButtonViewModel CreateToolbarButton(StringsIds text, string eventName)
        {
            return new Common.ToolbarButtonViewModel
            {
                ButtonType = Common.ToolbarButtonType.Standard,
                Click = new Common.Pages.SimplePageButtonCommand(
                    obj => SM.Evaluate(this, eventName), obj => true),
                HorizontalAlignment = Alignment.Center,
                Label = new Common.LabelViewModel
                {
                    Text = text,
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveCenter
                }
            };
        }

        /// <summary>
        /// Waits 2 s, then checks full connection about once a second until 60 s have passed on a
        /// stopwatch started after that wait. The worst case is roughly 2 + 60 + 1 s before false
        /// is returned; success returns on the first positive check.
        /// </summary>
        protected async Task<bool> ScanForHIsAsync()
        {
            await Task.Delay(2000);
            var hm = MvvmCross.Mvx.IoCProvider.GetSingleton<CyveZo.App.Model.IHearingModel>();
            var timeout = TimeSpan.FromSeconds(60);
            var watch = new System.Diagnostics.Stopwatch();
            watch.Start();

            // Elapsed time is checked before each poll, so a poll can start just under 60 s and
            // the final 1 s delay can run past it.
            while (timeout > watch.Elapsed)
            {
                if (hm.CurrentHearingSystem.HearingSystemFullyConnected())
                {
                    return true;
                }
                await Task.Delay(1000);
            }
            return false;
        }

        /// <summary>
        /// Runs synchronously and returns void. It replaces ReadyCheck with a new list bound to the
        /// current Footer and page elements unless IsDisplayingReadyCheck is set.
        /// </summary>
        protected void PerformReadyCheckAsync()
        {
            if (IsDisplayingReadyCheck)
            {
                logger.Trace("Skipping displaying the ready check, it is already being shown");
                return;
            }
            // Success raises "ReadyCheckSucceeded". Cancellation raises "ReadyCheckCancelled" both
            // through the constructor callback and through the cancel button command.
            ReadyCheck = new ReadyCheckListViewModel(
                Footer,
                () => SM.Evaluate(
                    this,"ReadyCheckSucceeded"),
                Page.PageElements,
                    () => SM.Evaluate(
                        this,"ReadyCheckCancelled"))
            {
                CancelButtonCommand = new Common.Pages.SimplePageButtonCommand(
                    obj => SM.Evaluate(this, "ReadyCheckCancelled"), arg => true)
            };

            ReadyCheck.Refresh();
        }

        /// <summary>
        /// The local flag is captured by both button commands and by the close handler. The handler
        /// reads whatever value the last button command stored; if neither ran, the flag stays
        /// false and "CancelAborted" is raised.
        /// </summary>
        protected virtual void DisplayCancelConfirmation(StringsIds message)
        {
            var cancel = false;

            Action<DialogViewModel> onCloseAction = dlg =>
            {
                if (cancel)
                {
                    SM.Evaluate(this, "CancelConfirmed");
                }
                else
                {
                    SM.Evaluate(this, "CancelAborted");
                }
            };

            // The first button confirms the abort by setting the flag; the second, shown bold,
            // declines by clearing it.
            var dialogButton1Command = new MvvmCross.Commands.MvxCommand(() => { cancel = true; });
            var dialogButton2Command = new MvvmCross.Commands.MvxCommand(() => { cancel = false; });

            var buttons = new System.Collections.Generic.List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("RFXInstallationErrorAbortNotificationConfirmButtonText"), dialogButton1Command),
                DialogViewModelInitArguments.CreateBoldButton(new StringsIds("RFXInstallationErrorAbortNotificationDeclineButtonText"), dialogButton2Command)
            };

            // The dialog call only opens the dialog; the state machine event is raised later from
            // onCloseAction when the dialog completes.
            DialogViewModel.ShowDialog(
                new StringsIds("RFXInstallationErrorAbortNotificationTitle"),
                message,
                buttons, 
                completionHandler: onCloseAction,
                orientation: GNOrientation.Horizontal,
                uitestid: UITestIDs.DialogBoxHiInstallationAbort);
        }
        #endregion Protected methods

        #region Dispose
        public void Dispose()
        {
            // Finalization is suppressed first, so the finalizer never runs a second Dispose path
            // for an instance already disposed here.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Idempotent: after the first call, later calls return at once. Only the managed path
        /// drops the Page and ReadyCheck references.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;

            if (disposing)
            {
                // Dispose of managed objects.
                Page = null;
                
                ReadyCheck = null;
            }

        }
        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method
        // does not get called.
        ~RebootNeededInstance()
        {
            // The finalizer passes false, so it only marks the instance disposed and leaves the
            // managed references alone.
            Dispose(false);
        }
        #endregion Dispose
    }
}
