/*
 * Backs a test page that shows and flips developer switches: persisted user settings, entry-flow
 * and terms state, and the satisfy state of the current hearing instruments. It also offers
 * commands that launch the pairing, entry and consent flows. The constructor wires each command to
 * a private handler, subscribes to the hearing model's system-change event and attaches to the
 * current system. On each system change it moves the instrument subscriptions from the old
 * system's two instruments to the new one's. A State, SelectedProgramIndex or AvailablePrograms
 * change on either instrument raises change for every property. No toggle handler raises a
 * property change itself; the getters read their values afresh from the managers on each access.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Gandalf.Classes;
using Gandalf.EntryFlow;
using Gandalf.Managers;
using Gandalf.PairingFlow.ViewModels;
using Gandalf.Terms;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Persistence;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;
using IHearingModel = CyveZo.App.Model.IHearingModel;

namespace Gandalf.ViewModels
{
    public class TestPage3ViewModel : MvxViewModel
    {
        private readonly IPersistenceManager _persistenceManager;
        private readonly IHearingModel _hearingModel;
        private readonly ICloudManager _cloudManager;
        private readonly ITermsManager _termsManager;
        private readonly IConsentManager _consentManager;
        private readonly IMvxNavigationService _navigationService;
        private readonly IEntryFlowManager _entryFlowManager;
        private readonly IConnectionManager _connectionManager;
        private readonly IStartupManager _startupManager;

        /// <summary>
        /// These three fields are replaced together by AttachToHearingSystem and hold the system
        /// and instruments whose PropertyChanged this view model is subscribed to.
        /// </summary>
        private IHearingSystem _hearingSystem;
        private IHearingInstrument _hiLeft;
        private IHearingInstrument _hiRight;

        public TestPage3ViewModel(
            IPersistenceManager persistenceManager,
            IHearingModel hearingModel,
            ICloudManager cloudManager,
            ITermsManager termsManager,
            IConsentManager consentManager,
            IMvxNavigationService navigationService,
            IEntryFlowManager entryFlowManager,
            IConnectionManager connectionManager,
            IStartupManager startupManager)
        {
            _persistenceManager = persistenceManager;
            _hearingModel = hearingModel;
            _cloudManager = cloudManager;
            _termsManager = termsManager;
            _consentManager = consentManager;
            _navigationService = navigationService;
            _entryFlowManager = entryFlowManager;
            _connectionManager = connectionManager;
            _startupManager = startupManager;

            // No can-execute predicate is passed, so every command is always executable; the
            // *Allowed properties below are separate values that the commands do not consult.
            OnConsentForceLaunchCommand = new MvxCommand(LaunchConsentFlow);
            OnEntryFlowLaunchCommand = new MvxCommand(DoEntryFlowLaunchCommand);
            OnEntryFlowCompletedToggleCommand = new MvxCommand(ToggleEntryFlowCompleted);
            OnEntryFlowForceLaunchCommand = new MvxCommand(LaunchEntryFlow);
            OnTermsOfUseAcceptedToggleCommand = new MvxCommand(ToggleTermsOfUseAccepted);
            OnHideDemoLabelToggleCommand = new MvxCommand(ToggleHideDemoLabel);
            OnFinderFirstTimeDialogShownToggleCommand = new MvxCommand(ToggleFinderFirstTimeDialogShown);
            OnAutoProgramChangeDialogShownToggleCommand = new MvxCommand(ToggleAutoProgramChangeDialogShown);
            OnOngoingSatisfyToggleCommand = new MvxCommand(ToggleOngoingSatisfy);
            OnNudgingAccelaratedModeToggleCommand = new MvxCommand(ToggleNudgingAccelaratedModeCompleted);
            OnNudgingInDemoModeToggleCommand = new MvxCommand(ToggleNudgingInDemoModeCompleted);
            OnRestartIntroScreenForTestToggleCommand = new MvxCommand(ToggleRestartIntroScreenForTestCompleted);

            // The subscription is made before attaching, so a system change after construction is
            // seen; attaching dereferences Left and Right of CurrentHearingSystem, so it must be
            // non-null here.
            _hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;

            AttachToHearingSystem(_hearingModel.CurrentHearingSystem);
        }

        /// <summary>
        /// Detaching first takes the handler off instruments that are no longer current before
        /// subscribing to the new system's pair.
        /// </summary>
        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            DetachFromHearingSystem(oldHearingSystem);
            AttachToHearingSystem(newHearingSystem);
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // The model and instrument handlers are removed only when viewFinishing is true;
            // otherwise the subscriptions stay in place.
            if (viewFinishing)
            {
                _hearingModel.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;
                DetachFromHearingSystem(_hearingSystem);
            }
            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// On finalization, detaches from whichever system was last attached, removing the
        /// instrument handlers from it.
        /// </summary>
        [ExcludeFromCodeCoverage]
        ~TestPage3ViewModel()
        {
            DetachFromHearingSystem(_hearingSystem);
        }

        [ExcludeFromCodeCoverage]
        public bool EntryFlowCompleted => _entryFlowManager.IsEntryFlowCompleted;

        /// <summary>
        /// Every *ToggleAllowed and *Allowed property in this class is the constant true except
        /// OngoingSatisfyToggleAllowed.
        /// </summary>
        public bool EntryFlowCompletedToggleAllowed => true;

        public bool TermsOfUseAccepted => _termsManager.IsTermsAccepted();

        public bool TermsOfUseAcceptedToggleAllowed => true;

        /// <summary>
        /// Each settings getter reads a persisted boolean by key; the matching toggle handler
        /// writes its negation under the same key.
        /// </summary>
        public bool HideDemoLabel => _persistenceManager.GetUserSettingAsBool("settings.hide.demo.label");

        public bool HideDemoLabelToggleAllowed => true;
        
        public bool FinderFirstTimeDialogShown =>
            _persistenceManager.GetUserSettingAsBool("settings.finder.first.time.dialog.shown");

        public bool FinderFirstTimeDialogShownToggleAllowed => true;

        public bool AutoProgramChangeDialogShown =>
            _persistenceManager.GetUserSettingAsBool("settings.auto.program.change.dialog.shown");

        public bool AutoProgramChangeDialogShownToggleAllowed => true;

        public bool NudgingAcceleratedMode =>
            _persistenceManager.GetUserSettingAsBool("settings.nudging.accelerated.mode");

        public bool NudgingAcceleratedModeAllowed => true;

        public bool RestartIntroScreenMode =>
            _persistenceManager.GetUserSettingAsBool("settings.nudging.restart.intro.screens");

        public bool RestartIntroScreenModeAllowed => true;

        public bool NudgingInDemoMode =>
            _persistenceManager.GetUserSettingAsBool("settings.nudging.in.demo.mode");

        public bool NudgingInDemoModeAllowed => true;

        /// <summary>
        /// True only when the instrument with the best available state is not in the Paired state
        /// and reports OngoingSatisfy; that instrument is looked up once per clause.
        /// </summary>
        public bool OngoingSatisfy =>
            _hearingSystem.GetHearingInstrumentWithBestAvailableState().State != HearingInstrumentState.Paired &&
            _hearingSystem.GetHearingInstrumentWithBestAvailableState().OngoingSatisfy;

        /// <summary>
        /// Toggling satisfy is offered only in demo mode with at least one paired instrument.
        /// </summary>
        public bool OngoingSatisfyToggleAllowed => _hearingModel.DemoMode && _hearingSystem.AnyPairedHearingInstruments();

        /// <summary>
        /// The null-conditional yields null when there is no current registration info; otherwise
        /// it yields the left model's last fitted ID as text.
        /// </summary>
        public string LeftLastFittedId => _cloudManager.CurrentRegistrationInfo?.HILeftModel.LastFittedID.ToString();

        public string RightLastFittedId => _cloudManager.CurrentRegistrationInfo?.HIRightModel.LastFittedID.ToString();

        public MvxCommand OnConsentForceLaunchCommand { get;  }

        public MvxCommand OnEntryFlowLaunchCommand { get;  }

        public MvxCommand OnEntryFlowCompletedToggleCommand { get; }
        
        public MvxCommand OnEntryFlowForceLaunchCommand { get; }

        public MvxCommand OnTermsOfUseAcceptedToggleCommand { get; }

        public MvxCommand OnHideDemoLabelToggleCommand { get; }

        public MvxCommand OnFinderFirstTimeDialogShownToggleCommand { get; }

        public MvxCommand OnAutoProgramChangeDialogShownToggleCommand { get; }

        public MvxCommand OnOngoingSatisfyToggleCommand { get; }

        public MvxCommand OnNudgingAccelaratedModeToggleCommand { get; }

        public MvxCommand OnNudgingInDemoModeToggleCommand { get; }

        public MvxCommand OnRestartIntroScreenForTestToggleCommand { get; }

        /// <summary>
        /// Replaces the system and instrument references, subscribes to both instruments and raises
        /// change for all properties so every getter is reread against the new system.
        /// </summary>
        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            _hearingSystem = newHearingSystem;
            _hiLeft = _hearingSystem.Left;
            _hiRight = _hearingSystem.Right;
            _hiLeft.PropertyChanged += HearingInstrumentPropertyChanged;
            _hiRight.PropertyChanged += HearingInstrumentPropertyChanged;
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Takes the system as a parameter rather than reading the fields, so the caller picks
        /// which system's instruments lose the handler.
        /// </summary>
        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            oldHearingSystem.Left.PropertyChanged -= HearingInstrumentPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= HearingInstrumentPropertyChanged;
        }

        /// <summary>
        /// Navigates to the hearing-instrument-type selection step of the pairing flow with default
        /// parameters.
        /// </summary>
        private async void DoEntryFlowLaunchCommand()
        {
            var pairingFlowViewModelParameters = new PairingFlowViewModelParameters();
            await _navigationService.Navigate<PairingFlowSelectHearingInstrumentTypeViewModel, PairingFlowViewModelParameters>(pairingFlowViewModelParameters);
        }

        /// <summary>
        /// Leaves demo mode, makes the connection manager forget the system with argument true,
        /// then starts the startup manager, so demo mode is already off when startup runs.
        /// </summary>
        private void LaunchEntryFlow()
        {
            _hearingModel.DemoMode = false;
            _connectionManager.ForgetSystem(true);
            _startupManager.Start();
        }

        private void LaunchConsentFlow()
        {
            _consentManager.RequestConsentAsync(ConsentState.NotGiven, true);
        }

        private void HearingInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var hi = sender as IHearingInstrument;

            // Only these three property names trigger a refresh; any other instrument property
            // change is ignored.
            if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.State)
                || e.PropertyName == PropertyUtility.GetPropertyName(() => hi.SelectedProgramIndex)
                || e.PropertyName == PropertyUtility.GetPropertyName(() => hi.AvailablePrograms))
            {
                RaiseAllPropertiesChanged();
            }
        }

        private void ToggleRestartIntroScreenForTestCompleted()
        {
            // Writes the negation of the currently persisted value, so each call flips it.
            _persistenceManager.SetUserSetting(
                "settings.nudging.restart.intro.screens",
                !RestartIntroScreenMode);
        }

        private void ToggleNudgingAccelaratedModeCompleted()
        {
            _persistenceManager.SetUserSetting(
                "settings.nudging.accelerated.mode",
                !NudgingAcceleratedMode);
        }

        private void ToggleNudgingInDemoModeCompleted()
        {
            _persistenceManager.SetUserSetting(
                "settings.nudging.in.demo.mode",
                !NudgingInDemoMode);
        }

        private void ToggleEntryFlowCompleted()
        {
            // Flips the completion flag by writing back the negated current value.
            _entryFlowManager.IsEntryFlowCompleted = !EntryFlowCompleted;
        }

        private void ToggleTermsOfUseAccepted()
        {
            // Branches on the manager's current answer rather than a cached value, so each call
            // flips whatever state the manager reports.
            if (_termsManager.IsTermsAccepted())
                _termsManager.DeclineTerms();
            else
                _termsManager.AcceptTerms();            
        }

        private void ToggleHideDemoLabel()
        {
            _persistenceManager.SetUserSetting("settings.hide.demo.label", !HideDemoLabel);
            // The demo-mode helper is refreshed after the write, so it runs with the updated
            // setting.
            DemoModeHelper.Refresh();
        }

        private void ToggleFinderFirstTimeDialogShown()
        {
            _persistenceManager.SetUserSetting("settings.finder.first.time.dialog.shown", !FinderFirstTimeDialogShown);
        }

        private void ToggleAutoProgramChangeDialogShown()
        {
            _persistenceManager.SetUserSetting("settings.auto.program.change.dialog.shown", !AutoProgramChangeDialogShown);
        }

        private void ToggleOngoingSatisfy()
        {
            // The best-available instrument decides the direction for all instruments: if it is
            // satisfying, each instrument is deactivated with progress 32767; if not, each is
            // activated with progress 0.
            bool ongoingSatisfy = _hearingSystem.GetHearingInstrumentWithBestAvailableState().OngoingSatisfy;
            // Each instrument is cast to the concrete HearingInstrument type, on which
            // SetSatisfyActivated and SetSatisfyProgress are called.
            foreach (HearingInstrument hi in _hearingSystem.Instruments)
            {
                hi.SetSatisfyActivated(!ongoingSatisfy);
                hi.SetSatisfyProgress(ongoingSatisfy ? (ushort)32767 : (ushort)0);
            }
        }
    }
}
