/*
 * Guide screen listing four steps for adding hearing aids in the iOS MFi settings; it clears the
 * error once they appear there or once enough time has passed. Initialize fills the screen,
 * subscribes to app-state changes, shows the primary button after 10 seconds and starts a 2-minute
 * timer, and WillUnload removes the subscription and stops the timer. Clearing can come from
 * Initialize, from an app-state change while the app is active and focused, or from the timer. The
 * base's once-only flag makes sure overlapping triggers report only once.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using H.Mobile;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Managers;

namespace Gandalf.PairingFlow.ViewModels.Errors
{
    public class PairingFlowMFiPairingGuideViewModel : BasePairingFlowErrorStepsViewModel
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<PairingFlowMFiPairingGuideViewModel>();

        private readonly IAppStateManager _appStateManager;
        private readonly IOpenUrlService _openUrlService;
        private readonly IPairingFlowHelperFunctions _pairingFlowHelperFunctions;

        /// <summary>
        /// Taken at construction for the app-state handler's 2-minute check: built at time t, a
        /// return at t + 2 min 1 s clears the error, and a return at t + 1 min 59 s does not.
        /// </summary>
        private readonly DateTime _viewDidLoadTimestamp;

        public PairingFlowMFiPairingGuideViewModel(
            IMvxNavigationService navigationService, 
            IPairingFlowManager pairingFlowManager,
            IAppStateManager appStateManager,
            IOpenUrlService openUrlService,
            IPairingFlowHelperFunctions pairingFlowHelperFunctions) : base(navigationService, pairingFlowManager)
        {
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
            _openUrlService = openUrlService ?? throw new ArgumentNullException(nameof(openUrlService));
            _pairingFlowHelperFunctions = pairingFlowHelperFunctions  ?? throw new ArgumentNullException(nameof(pairingFlowHelperFunctions));

            _viewDidLoadTimestamp = DateTime.UtcNow;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Hidden until ShowGoToMFISettingsButtonOnTimeout sets it back after 10 seconds.
            PrimaryActionVisible = false;
            Title.Text = new StringsIds("EntryFlowPairingPrepareHeader1");
            ImagePath = "entry_flow_connecting_hearing_instrument";

            var firstStepLabel = new StringsIds("GCWelcomeIOSBodyGoToSettings");
            // Only the second step's text depends on the iOS version.
            var secondStepLabel = Platform.IsIOS_13_OrAbove ? new StringsIds("GCWelcomeIOSBodyGoToGeneralIOS13") : new StringsIds("GCWelcomeIOSBodyGoToGeneral");
            var thirdStepLabel = new StringsIds("GCWelcomeIOSBodyChooseYourHI");
            var fourthStepLabel = new StringsIds("GCWelcomeIOSBodyLeaveSettings");

            Steps = new ObservableCollection<StepModel>
            {
                StepModel.CreateStepModelWithLabel("1", firstStepLabel),
                StepModel.CreateStepModelWithLabel("2", secondStepLabel),
                StepModel.CreateStepModelWithLabel("3", thirdStepLabel),
                StepModel.CreateStepModelWithLabel("4", fourthStepLabel),
            };

            Attach();
            ShowGoToMFISettingsButtonOnTimeout();
            StartTimer(TimeSpan.FromMinutes(2));

            // Checked after Attach so that hearing aids added before the view loaded still clear
            // the error, since no app-state change may follow for them.
            if (_pairingFlowHelperFunctions.AnyHearingAidsInMFiSettings)
            {
                Logger.Trace("Hearing aids was added paired in MFi settings after error was raised, but before view was loaded => RaiseErrorCleared");

                RaiseErrorCleared();
            }
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreatePrimaryButton(command, new StringsIds("ErrorGettingGoToSettingsButtonText"));
        }

        protected override Task DoPrimaryCommand()
        {
            GoToMFISettings();

            return Task.CompletedTask;
        }

        public override void WillUnload()
        {
            base.WillUnload();

            Detach();
            StopTimer();
        }

        private void Attach()
        {
            _appStateManager.AppStateChanged += AppStateManager_AppStateChanged;
        }

        private void Detach()
        {
            _appStateManager.AppStateChanged -= AppStateManager_AppStateChanged;
        }

        /// <summary>
        /// Changes where the app is not both active and focused are ignored, such as leaving the
        /// app for Settings.
        /// </summary>
        private void AppStateManager_AppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            if (!e.New.IsAppActive || !e.New.IsAppFocused)
            {
                return;
            }

            if (_pairingFlowHelperFunctions.AnyHearingAidsInMFiSettings)
            {
                Logger.Trace("Hearing aids present in MFi settings => RaiseErrorCleared");

                RaiseErrorCleared();

                return;
            }

            // Covers the case where the 2-minute timer fired while the app was not active and
            // focused, so TimerExpired did not clear.
            if (DateTime.UtcNow > _viewDidLoadTimestamp.AddMinutes(2))
            {
                Logger.Trace("More than 2 minutes passed when user returned to the app => RaiseErrorCleared");
                
                RaiseErrorCleared();

                return;
            }
        }

        /// <summary>
        /// Not awaited by Initialize, so the 10-second delay runs in the background and Initialize
        /// returns at once.
        /// </summary>
        private async void ShowGoToMFISettingsButtonOnTimeout()
        {
            await Task.Delay(TimeSpan.FromSeconds(10));

            PrimaryActionVisible = true;
        }

        /// <summary>
        /// Does nothing unless the URL service also implements IIOSOpenUrlService.
        /// </summary>
        private void GoToMFISettings()
        {
            if (_openUrlService is IIOSOpenUrlService iosOpenUrlService)
            {
                iosOpenUrlService.OpenMFISettings();
            }
        }

        protected override void TimerExpired()
        {
            base.TimerExpired();

            Logger.Trace("Timeout");

            // Clears only if the user is in the app when the timer fires; otherwise the app-state
            // handler clears on return.
            if (_appStateManager.IsAppActive && _appStateManager.IsAppFocused)
            {
                Logger.Trace("2 minutes passed while the app was active and focused => RaiseErrorCleared");

                RaiseErrorCleared();
            }
        }
    }
}
