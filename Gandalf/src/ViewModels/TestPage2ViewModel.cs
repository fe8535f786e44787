/*
 * A view model for a test page that shows the program slots of a left and a right hearing
 * instrument, lets the user pick a program per side, and switches program slots on or off. The
 * constructor builds every command, gets the hearing model singleton and attaches to its current
 * hearing system by subscribing to both instruments' PropertyChanged events. It then fills
 * ProgramsList with ten fixed rows and copies the computed properties into them. When an
 * instrument's State, SelectedProgramIndex or AvailablePrograms changes, the rows are rewritten in
 * place and every property is raised again. Commands only change the hearing system; the page
 * shows the new state once the instruments report their own property changes.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Gandalf.ViewModels.TestPage;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.App.Common;
using CyveZo.App.Model;
using MvxIoC = MvvmCross.Mvx;
using System.Collections.ObjectModel;

namespace Gandalf.ViewModels
{
    public class TestPage2ViewModel : MvxViewModel
    {
        #region Public Properties

        /// <summary>
        /// Read live from the hearing model on each get. Almost every Available and Selected
        /// property below is gated on it, so outside demo mode every sided row reads as unavailable
        /// and unselected.
        /// </summary>
        public bool DemoMode
        {
            get { return hearingModel.DemoMode; }
        }

        /// <summary>
        /// Only the Connected state counts here. IsProgramAvailable is looser and rejects only
        /// Disconnected, so an instrument in some other state can make a slot available while its
        /// side still reads as not connected.
        /// </summary>
        public bool HIStateConnectedLeft
        {
            get { return hiLeft.State == HearingInstrumentState.Connected; }
        }

        public bool HIStateConnectedRight
        {
            get { return hiRight.State == HearingInstrumentState.Connected; }
        }

        public bool DemoModeHIConnectedLeft
        {
            get { return DemoMode && HIStateConnectedLeft; }
        }

        public bool DemoModeHIConnectedRight
        {
            get { return DemoMode && HIStateConnectedRight; }
        }

        /// <summary>
        /// Availability per side needs three things: demo mode, that side being connected, and
        /// IsProgramAvailable. The last check looks at the best-state instrument and not at this
        /// side's instrument, so the program's availability is shared by both sides and only the
        /// connection check differs between them.
        /// </summary>
        public bool P1AvailableLeft
        {
            get { return DemoMode && HIStateConnectedLeft && IsProgramAvailable(ProgramIndex.P1); }
        }

        public bool P1AvailableRight
        {
            get { return DemoMode && HIStateConnectedRight && IsProgramAvailable(ProgramIndex.P1); }
        }

        /// <summary>
        /// Selection is ANDed with availability. A side whose selected index is P1 while P1 is
        /// unavailable therefore shows P1 as not selected, and so does a disconnected side or a
        /// page outside demo mode.
        /// </summary>
        public bool P1SelectedLeft
        {
            get { return P1AvailableLeft && (hiLeft.SelectedProgramIndex == ProgramIndex.P1); }
        }

        public bool P1SelectedRight
        {
            get { return P1AvailableRight && (hiRight.SelectedProgramIndex == ProgramIndex.P1); }
        }

        public bool P2AvailableLeft
        {
            get { return DemoMode && HIStateConnectedLeft && IsProgramAvailable(ProgramIndex.P2); }
        }

        public bool P2AvailableRight
        {
            get { return DemoMode && HIStateConnectedRight && IsProgramAvailable(ProgramIndex.P2); }
        }

        public bool P2SelectedLeft
        {
            get { return P2AvailableLeft && (hiLeft.SelectedProgramIndex == ProgramIndex.P2); }
        }

        public bool P2SelectedRight
        {
            get { return P2AvailableRight && (hiRight.SelectedProgramIndex == ProgramIndex.P2); }
        }

        public bool P3AvailableLeft
        {
            get { return DemoMode && HIStateConnectedLeft && IsProgramAvailable(ProgramIndex.P3); }
        }

        public bool P3AvailableRight
        {
            get { return DemoMode && HIStateConnectedRight && IsProgramAvailable(ProgramIndex.P3); }
        }

        public bool P3SelectedLeft
        {
            get { return P3AvailableLeft && (hiLeft.SelectedProgramIndex == ProgramIndex.P3); }
        }

        public bool P3SelectedRight
        {
            get { return P3AvailableRight && (hiRight.SelectedProgramIndex == ProgramIndex.P3); }
        }

        public bool P4AvailableLeft
        {
            get { return DemoMode && HIStateConnectedLeft && IsProgramAvailable(ProgramIndex.P4); }
        }

        public bool P4AvailableRight
        {
            get { return DemoMode && HIStateConnectedRight && IsProgramAvailable(ProgramIndex.P4); }
        }

        public bool P4SelectedLeft
        {
            get { return P4AvailableLeft && (hiLeft.SelectedProgramIndex == ProgramIndex.P4); }
        }

        public bool P4SelectedRight
        {
            get { return P4AvailableRight && (hiRight.SelectedProgramIndex == ProgramIndex.P4); }
        }

        public bool StreamerAAvailableLeft
        {
            get { return DemoMode && HIStateConnectedLeft && IsProgramAvailable(ProgramIndex.StreamerA); }
        }

        public bool StreamerAAvailableRight
        {
            get { return DemoMode && HIStateConnectedRight && IsProgramAvailable(ProgramIndex.StreamerA); }
        }

        public bool StreamerASelectedLeft
        {
            get { return StreamerAAvailableLeft && (hiLeft.SelectedProgramIndex == ProgramIndex.StreamerA); }
        }

        public bool StreamerASelectedRight
        {
            get { return StreamerAAvailableRight && (hiRight.SelectedProgramIndex == ProgramIndex.StreamerA); }
        }

        public bool StreamerBAvailableLeft
        {
            get { return DemoMode && HIStateConnectedLeft && IsProgramAvailable(ProgramIndex.StreamerB); }
        }

        public bool StreamerBAvailableRight
        {
            get { return DemoMode && HIStateConnectedRight && IsProgramAvailable(ProgramIndex.StreamerB); }
        }

        public bool StreamerBSelectedLeft
        {
            get { return StreamerBAvailableLeft && (hiLeft.SelectedProgramIndex == ProgramIndex.StreamerB); }
        }

        public bool StreamerBSelectedRight
        {
            get { return StreamerBAvailableRight && (hiRight.SelectedProgramIndex == ProgramIndex.StreamerB); }
        }

        public bool StreamerCAvailableLeft
        {
            get { return DemoMode && HIStateConnectedLeft && IsProgramAvailable(ProgramIndex.StreamerC); }
        }

        public bool StreamerCAvailableRight
        {
            get { return DemoMode && HIStateConnectedRight && IsProgramAvailable(ProgramIndex.StreamerC); }
        }

        public bool StreamerCSelectedLeft
        {
            get { return StreamerCAvailableLeft && (hiLeft.SelectedProgramIndex == ProgramIndex.StreamerC); }
        }

        public bool StreamerCSelectedRight
        {
            get { return StreamerCAvailableRight && (hiRight.SelectedProgramIndex == ProgramIndex.StreamerC); }
        }

        /// <summary>
        /// AutoPhone, IPhone and BTB have no availability check. Selection needs only demo mode, a
        /// connected side and a matching index, which fits rows 7 to 9 having their Available flags
        /// fixed to true.
        /// </summary>
        public bool AutoPhoneSelectedLeft
        {
            get { return DemoModeHIConnectedLeft && (hiLeft.SelectedProgramIndex == ProgramIndex.AutoPhone); }
        }

        public bool AutoPhoneSelectedRight
        {
            get { return DemoModeHIConnectedRight && (hiRight.SelectedProgramIndex == ProgramIndex.AutoPhone); }
        }

        public bool IPhoneSelectedLeft
        {
            get { return DemoModeHIConnectedLeft && (hiLeft.SelectedProgramIndex == ProgramIndex.IPhone); }
        }

        public bool IPhoneSelectedRight
        {
            get { return DemoModeHIConnectedRight && (hiRight.SelectedProgramIndex == ProgramIndex.IPhone); }
        }

        public bool BTBSelectedLeft
        {
            get { return DemoModeHIConnectedLeft && (hiLeft.SelectedProgramIndex == ProgramIndex.BTB); }
        }

        public bool BTBSelectedRight
        {
            get { return DemoModeHIConnectedRight && (hiRight.SelectedProgramIndex == ProgramIndex.BTB); }
        }

        /// <summary>
        /// Names are read with no demo-mode or connection check, and .Name is dereferenced
        /// directly. The instrument must return a program object for every ProgramIndex used here,
        /// even when the slot is unavailable.
        /// </summary>
        public string P1NameLeft
        {
            get { return hiLeft.GetProgramForIndex(ProgramIndex.P1).Name; }
        }

        public string P1NameRight
        {
            get { return hiRight.GetProgramForIndex(ProgramIndex.P1).Name; }
        }

        public string P2NameLeft
        {
            get { return hiLeft.GetProgramForIndex(ProgramIndex.P2).Name; }
        }

        public string P2NameRight
        {
            get { return hiRight.GetProgramForIndex(ProgramIndex.P2).Name; }
        }

        public string P3NameLeft
        {
            get { return hiLeft.GetProgramForIndex(ProgramIndex.P3).Name; }
        }

        public string P3NameRight
        {
            get { return hiRight.GetProgramForIndex(ProgramIndex.P3).Name; }
        }

        public string P4NameLeft
        {
            get { return hiLeft.GetProgramForIndex(ProgramIndex.P4).Name; }
        }

        public string P4NameRight
        {
            get { return hiRight.GetProgramForIndex(ProgramIndex.P4).Name; }
        }

        public string StreamerANameLeft
        {
            get { return hiLeft.GetProgramForIndex(ProgramIndex.StreamerA).Name; }
        }

        public string StreamerANameRight
        {
            get { return hiRight.GetProgramForIndex(ProgramIndex.StreamerA).Name; }
        }

        public string StreamerBNameLeft
        {
            get { return hiLeft.GetProgramForIndex(ProgramIndex.StreamerB).Name; }
        }

        public string StreamerBNameRight
        {
            get { return hiRight.GetProgramForIndex(ProgramIndex.StreamerB).Name; }
        }

        public string StreamerCNameLeft
        {
            get { return hiLeft.GetProgramForIndex(ProgramIndex.StreamerC).Name; }
        }

        public string StreamerCNameRight
        {
            get { return hiRight.GetProgramForIndex(ProgramIndex.StreamerC).Name; }
        }

        public string AutoPhoneNameLeft
        {
            get { return hiLeft.GetProgramForIndex(ProgramIndex.AutoPhone).Name; }
        }

        public string AutoPhoneNameRight
        {
            get { return hiRight.GetProgramForIndex(ProgramIndex.AutoPhone).Name; }
        }

        public string IPhoneNameLeft
        {
            get { return hiLeft.GetProgramForIndex(ProgramIndex.IPhone).Name; }
        }

        public string IPhoneNameRight
        {
            get { return hiRight.GetProgramForIndex(ProgramIndex.IPhone).Name; }
        }

        public string BTBNameLeft
        {
            get { return hiLeft.GetProgramForIndex(ProgramIndex.BTB).Name; }
        }

        public string BTBNameRight
        {
            get { return hiRight.GetProgramForIndex(ProgramIndex.BTB).Name; }
        }

        /// <summary>
        /// The unsided availability properties skip the demo-mode and per-side connection checks.
        /// They report only what IsProgramAvailable sees on the best-state instrument.
        /// </summary>
        public bool P2Available
        {
            get { return IsProgramAvailable(ProgramIndex.P2); }
        }

        /// <summary>
        /// The three toggle-allowed rules keep P2 to P4 a contiguous run. P2 may change only while
        /// P3 is off, P3 only while P2 is on and P4 is off, and P4 only while P3 is on. Example:
        /// with P2 and P3 on and P4 off, P2 gives false, P3 gives true and P4 gives true.
        /// </summary>
        public bool P2AvailableToggleAllowed
        {
            get { return DemoMode && !P3Available; }
        }

        public bool P3Available
        {
            get { return IsProgramAvailable(ProgramIndex.P3); }
        }

        public bool P3AvailableToggleAllowed
        {
            get { return DemoMode && P2Available && !P4Available; }
        }

        public bool P4Available
        {
            get { return IsProgramAvailable(ProgramIndex.P4); }
        }

        public bool P4AvailableToggleAllowed
        {
            get { return DemoMode && P3Available; }
        }

        public bool StreamerAAvailable
        {
            get { return IsProgramAvailable(ProgramIndex.StreamerA); }
        }

        public bool StreamerBAvailable
        {
            get { return IsProgramAvailable(ProgramIndex.StreamerB); }
        }

        public bool StreamerCAvailable
        {
            get { return IsProgramAvailable(ProgramIndex.StreamerC); }
        }

        /// <summary>
        /// Read-only to bindings; the field changes only in ToggleE2EProgramEnabled.
        /// </summary>
        public bool E2EProgramEnabled
        {
            get { return e2eProgramEnabled; }
        }

        /// <summary>
        /// Every command is assigned once in the constructor, and ReCreateProgramsList hands these
        /// same instances to the rows.
        /// </summary>
        public MvxCommand OnP1LeftButtonSelectedCommand { get; private set; }

        public MvxCommand OnP1RightButtonSelectedCommand { get; private set; }

        public MvxCommand OnP2LeftButtonSelectedCommand { get; private set; }

        public MvxCommand OnP2RightButtonSelectedCommand { get; private set; }

        public MvxCommand OnP3LeftButtonSelectedCommand { get; private set; }

        public MvxCommand OnP3RightButtonSelectedCommand { get; private set; }

        public MvxCommand OnP4LeftButtonSelectedCommand { get; private set; }

        public MvxCommand OnP4RightButtonSelectedCommand { get; private set; }

        public MvxCommand OnStreamerALeftButtonSelectedCommand { get; private set; }

        public MvxCommand OnStreamerARightButtonSelectedCommand { get; private set; }

        public MvxCommand OnStreamerBLeftButtonSelectedCommand { get; private set; }

        public MvxCommand OnStreamerBRightButtonSelectedCommand { get; private set; }

        public MvxCommand OnStreamerCLeftButtonSelectedCommand { get; private set; }

        public MvxCommand OnStreamerCRightButtonSelectedCommand { get; private set; }

        public MvxCommand OnAutoPhoneLeftButtonSelectedCommand { get; private set; }

        public MvxCommand OnAutoPhoneRightButtonSelectedCommand { get; private set; }

        public MvxCommand OnIPhoneLeftButtonSelectedCommand { get; private set; }

        public MvxCommand OnIPhoneRightButtonSelectedCommand { get; private set; }

        public MvxCommand OnBTBLeftButtonSelectedCommand { get; private set; }

        public MvxCommand OnBTBRightButtonSelectedCommand { get; private set; }

        /// <summary>
        /// Only P2 to P4 and the three streamers have availability toggles; P1, AutoPhone, IPhone
        /// and BTB get none.
        /// </summary>
        public MvxCommand OnP2AvailableToggleCommand { get; private set; }

        public MvxCommand OnP3AvailableToggleCommand { get; private set; }

        public MvxCommand OnP4AvailableToggleCommand { get; private set; }

        public MvxCommand OnStreamerAAvailableToggleCommand { get; private set; }

        public MvxCommand OnStreamerBAvailableToggleCommand { get; private set; }

        public MvxCommand OnStreamerCAvailableToggleCommand { get; private set; }

        public MvxCommand OnE2EProgramSwitchToggleCommand { get; private set; }

        /// <summary>
        /// Holds exactly ten rows in a fixed order: indexes 0 to 3 are P1 to P4, 4 to 6 are
        /// StreamerA to StreamerC, 7 is AutoPhone, 8 is IPhone and 9 is BTB. Rows are updated in
        /// place and never replaced, so a refresh raises no collection-change events.
        /// </summary>
        public ObservableCollection<TestPageProgramViewModel> ProgramsList {  get; set;}=new ObservableCollection<TestPageProgramViewModel>();
        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// The order of steps matters. Commands are created first because ReCreateProgramsList
        /// copies them into the rows. Attaching sets hiLeft and hiRight, which the E2E check and
        /// every property need. The ten rows must exist before ReCreateProgramsList indexes them.
        /// </summary>
        public TestPage2ViewModel()
        {
            OnP1LeftButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Left, ProgramIndex.P1));
            OnP1RightButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Right, ProgramIndex.P1));
            OnP2LeftButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Left, ProgramIndex.P2));
            OnP2RightButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Right, ProgramIndex.P2));
            OnP3LeftButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Left, ProgramIndex.P3));
            OnP3RightButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Right, ProgramIndex.P3));
            OnP4LeftButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Left, ProgramIndex.P4));
            OnP4RightButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Right, ProgramIndex.P4));
            OnStreamerALeftButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Left, ProgramIndex.StreamerA));
            OnStreamerARightButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Right, ProgramIndex.StreamerA));
            OnStreamerBLeftButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Left, ProgramIndex.StreamerB));
            OnStreamerBRightButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Right, ProgramIndex.StreamerB));
            OnStreamerCLeftButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Left, ProgramIndex.StreamerC));
            OnStreamerCRightButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Right, ProgramIndex.StreamerC));
            OnAutoPhoneLeftButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Left, ProgramIndex.AutoPhone));
            OnAutoPhoneRightButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Right, ProgramIndex.AutoPhone));
            OnIPhoneLeftButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Left, ProgramIndex.IPhone));
            OnIPhoneRightButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Right, ProgramIndex.IPhone));
            OnBTBLeftButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Left, ProgramIndex.BTB));
            OnBTBRightButtonSelectedCommand = new MvxCommand(() => SetSelectedProgramIndex(HearingInstrumentSide.Right, ProgramIndex.BTB));
            OnP2AvailableToggleCommand = new MvxCommand(() => ToggleProgramAvailable(ProgramIndex.P2));
            OnP3AvailableToggleCommand = new MvxCommand(() => ToggleProgramAvailable(ProgramIndex.P3));
            OnP4AvailableToggleCommand = new MvxCommand(() => ToggleProgramAvailable(ProgramIndex.P4));
            OnStreamerAAvailableToggleCommand = new MvxCommand(() => ToggleProgramAvailable(ProgramIndex.StreamerA));
            OnStreamerBAvailableToggleCommand = new MvxCommand(() => ToggleProgramAvailable(ProgramIndex.StreamerB));
            OnStreamerCAvailableToggleCommand = new MvxCommand(() => ToggleProgramAvailable(ProgramIndex.StreamerC));
            OnE2EProgramSwitchToggleCommand = new MvxCommand(() => ToggleE2EProgramEnabled());

            // Resolved from the MvvmCross IoC container as a singleton, so this page shares the
            // model with the rest of the app.
            hearingModel = MvxIoC.IoCProvider.GetSingleton<IHearingModel>();
            hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
            // Raises all properties before any rows exist. The rows are filled afterwards by the
            // explicit ReCreateProgramsList call at the end of the constructor.
            AttachToHearingSystem(hearingModel.CurrentHearingSystem);

            // E2E starts on only when both sides already run the same program. Example: left on P2
            // and right on P2 gives true; left on P1 and right on P3 gives false.
            e2eProgramEnabled = (hiLeft.SelectedProgram.Index == hiRight.SelectedProgram.Index);

            // Add 10 items
            for (int i = 0; i < 10; i++)
            {
                // The rows start blank; ReCreateProgramsList gives them their content.
                ProgramsList.Add(new TestPageProgramViewModel());
            }

            ReCreateProgramsList();
        }

        /// <summary>
        /// Unsubscribes from the instruments of whichever hearing system is current when the
        /// finalizer runs.
        /// </summary>
        ~TestPage2ViewModel()
        {
            DetachFromHearingSystem(hearingSystem);
        }

        /// <summary>
        /// Unsubscribes from the model and the instruments only when the view is finishing. In any
        /// other case the subscriptions stay in place and the page keeps refreshing.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                hearingModel.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;
                DetachFromHearingSystem(hearingSystem);
            }

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// The old instruments are detached before the new ones are attached, so events from the
        /// previous system stop refreshing this page.
        /// </summary>
        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            DetachFromHearingSystem(oldHearingSystem);
            AttachToHearingSystem(newHearingSystem);
        }

        /// <summary>
        /// Stores the system and both sides; every property reads hiLeft and hiRight. This method
        /// does not rewrite ProgramsList, so the rows change only on the constructor's call or the
        /// next instrument event handled in HearingInstrumentPropertyChanged.
        /// </summary>
        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            hearingSystem = newHearingSystem;
            hiLeft = hearingSystem.Left;
            hiRight = hearingSystem.Right;

            hiLeft.PropertyChanged += HearingInstrumentPropertyChanged;
            hiRight.PropertyChanged += HearingInstrumentPropertyChanged;

            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Uses the Left and Right of the system passed in rather than the hiLeft and hiRight
        /// fields. This matters when the current system has already been switched.
        /// </summary>
        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            oldHearingSystem.Left.PropertyChanged -= HearingInstrumentPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= HearingInstrumentPropertyChanged;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// One handler serves both sides, so the sender only supplies expressions for the property
        /// names. Any change on either instrument triggers the same full refresh.
        /// </summary>
        private void HearingInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var hi = sender as IHearingInstrument;

            // Only these three property names trigger a refresh; any other property change on an
            // instrument is ignored.
            if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.State) ||
                e.PropertyName == PropertyUtility.GetPropertyName(() => hi.SelectedProgramIndex) ||
                e.PropertyName == PropertyUtility.GetPropertyName(() => hi.AvailablePrograms))
            {
                // The rows are rewritten before the page-level properties are raised. Both read
                // the same getters, so they agree after the event.
                ReCreateProgramsList();

                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Nothing is updated locally. The new selection reaches the page later through the
        /// instruments' SelectedProgramIndex change events.
        /// </summary>
        private void SetSelectedProgramIndex(HearingInstrumentSide side, ProgramIndex programIndex)
        {
            if (e2eProgramEnabled)
            {
                // selected program happens instantly in e2e mode
                hearingSystem.SelectedProgramIndex(programIndex, true);
            }
            else
            {
                // Manually set it without confirmation
                // Setting to different hearing instrument instance
                hearingSystem.InstrumentForSide(side).SelectedProgramIndex = programIndex;
            }
        }

        /// <summary>
        /// Uses one instrument, the one with the best available state, to answer for both sides. It
        /// returns false when that instrument is Disconnected, whatever the program's own flag
        /// says.
        /// </summary>
        private bool IsProgramAvailable(ProgramIndex programIndex)
        {
            var hi = hearingSystem.GetHearingInstrumentWithBestAvailableState();

            return (hi.State != HearingInstrumentState.Disconnected && hi.GetProgramForIndex(programIndex).IsAvailable);
        }

        /// <summary>
        /// Reads availability once before the loop and writes its negation to every instrument. All
        /// instruments end with the same value even if they differed before. Example: P3 reads as
        /// available, so every instrument gets P3 set to unavailable. An instrument that had P3
        /// selected sets the flag, and after the loop the whole system moves to P1.
        /// </summary>
        private void ToggleProgramAvailable(ProgramIndex programIndex)
        {
            var programWasAvailable = IsProgramAvailable(programIndex);
            var selectedProgramHasChanged = false;

            // The foreach casts each element to the concrete HearingInstrument type, because
            // SetIsAvailable and RaiseAvailableProgramsPropertyChanged are called on the concrete
            // classes.
            foreach (HearingInstrument hi in hearingSystem.Instruments)
            {
                (hi.GetProgramForIndex(programIndex) as HearingInstrumentProgram).SetIsAvailable(!programWasAvailable);

                // If the program is being disabled and it's the currently selected program,
                // then need to update the selected program
                if (programWasAvailable && (hi.SelectedProgramIndex == programIndex))
                {
                    // This only records the change. The reselection waits until every instrument
                    // has its new availability and has raised its event.
                    selectedProgramHasChanged = true;
                }

                // This checks if the new SelectedProgram can be set and sets the state based on this
                hi.RaiseAvailableProgramsPropertyChanged();
            }

            // This changes the state of the program add and program delete buttons
            (hearingSystem as HearingSystem).RaiseFittingChangedEvent();

            // P1 is used as the fallback because it has no availability toggle. It goes through
            // the system-level call with true, as in E2E selection, so both sides move together.
            if (selectedProgramHasChanged)
            {
                hearingSystem.SelectedProgramIndex(ProgramIndex.P1, true);
            }
        }

        #endregion

        #region E2E

        /// <summary>
        /// Turning E2E on when the two sides run different programs first brings both to the
        /// program of the best-state instrument. Example: left on P2 (best state) and right on P4
        /// moves both to P2. Turning it off leaves the selections as they are.
        /// </summary>
        private void ToggleE2EProgramEnabled()
        {
            // Get selected program to synchronize the E2E program
            if (!e2eProgramEnabled && (hiLeft.SelectedProgram.Index != hiRight.SelectedProgram.Index))
            {
                var selectedProgram = hearingSystem.GetHearingInstrumentWithBestAvailableState().SelectedProgram;

                hearingSystem.SelectedProgramIndex(selectedProgram.Index, true);
            }

            // The flag flips whether or not a sync took place, so the next selection command
            // follows the new mode.
            e2eProgramEnabled = !e2eProgramEnabled;

            // Only E2EProgramEnabled is raised, because no row or other property depends on the
            // flag.
            RaisePropertyChanged(() => E2EProgramEnabled);
        }

        #endregion

        #region Hearing Instruments

        /// <summary>
        /// Set once in the constructor and never replaced; its CurrentHearingSystemChanged event
        /// drives the attach and detach calls.
        /// </summary>
        private IHearingModel hearingModel;
        /// <summary>
        /// Replaced on every hearing system change, together with hiLeft and hiRight, which cache
        /// its Left and Right.
        /// </summary>
        private IHearingSystem hearingSystem;
        private IHearingInstrument hiLeft;
        private IHearingInstrument hiRight;
        /// <summary>
        /// Decides whether a selection command changes both sides through the system or only the
        /// chosen side's instrument.
        /// </summary>
        private bool e2eProgramEnabled;

        /// <summary>
        /// Copies the computed values into the ten rows by fixed index, so ProgramsList must hold
        /// at least ten rows or the indexer throws. Each getter queries the instruments again on
        /// every call. P1 and rows 7 to 9 get no AvailableToggleCommand or ToggleAvailable.
        /// </summary>
        private void ReCreateProgramsList()
        {
            // P1
            var program = ProgramsList[0];
            program.AvailableLeft = P1AvailableLeft;
            program.AvailableRight = P1AvailableRight;
            program.NameLeft = P1NameLeft;
            program.NameRight = P1NameRight;            
            program.SelectedLeft = P1SelectedLeft;
            program.SelectedRight = P1SelectedRight;
            program.LeftButtonSelectedCommand = OnP1LeftButtonSelectedCommand;
            program.RightButtonSelectedCommand =OnP1RightButtonSelectedCommand;

            // P2
            program = ProgramsList[1];
            program.AvailableLeft = P2AvailableLeft;
            program.AvailableRight = P2AvailableRight;
            program.NameLeft = P2NameLeft;
            program.NameRight = P2NameRight;
            program.SelectedLeft = P2SelectedLeft;
            program.SelectedRight = P2SelectedRight;
            program.LeftButtonSelectedCommand = OnP2LeftButtonSelectedCommand;
            program.RightButtonSelectedCommand = OnP2RightButtonSelectedCommand;
            program.AvailableToggleCommand = OnP2AvailableToggleCommand;
            // ToggleAvailable comes from the unsided P2Available, which ignores demo mode, so the
            // switch shows the model's availability even when the sided flags are false.
            program.ToggleAvailable = P2Available;

            // P3
            program = ProgramsList[2];
            program.AvailableLeft = P3AvailableLeft;
            program.AvailableRight = P3AvailableRight;
            program.NameLeft = P3NameLeft;
            program.NameRight = P3NameRight;
            program.SelectedLeft = P3SelectedLeft;
            program.SelectedRight = P3SelectedRight;
            program.LeftButtonSelectedCommand = OnP3LeftButtonSelectedCommand;
            program.RightButtonSelectedCommand = OnP3RightButtonSelectedCommand;
            program.AvailableToggleCommand = OnP3AvailableToggleCommand;
            program.ToggleAvailable= P3Available;

            // P4
            program = ProgramsList[3];
            program.AvailableLeft = P4AvailableLeft;
            program.AvailableRight = P4AvailableRight;
            program.NameLeft = P4NameLeft;
            program.NameRight = P4NameRight;
            program.SelectedLeft = P4SelectedLeft;
            program.SelectedRight = P4SelectedRight;
            program.LeftButtonSelectedCommand = OnP4LeftButtonSelectedCommand;
            program.RightButtonSelectedCommand = OnP4RightButtonSelectedCommand;
            program.AvailableToggleCommand = OnP4AvailableToggleCommand;
            program.ToggleAvailable = P4Available;

            // Stream A
            program = ProgramsList[4];
            program.AvailableLeft = StreamerAAvailableLeft;
            program.AvailableRight = StreamerAAvailableRight;
            program.NameLeft = StreamerANameLeft;
            program.NameRight = StreamerANameRight;
            program.SelectedLeft = StreamerASelectedLeft;
            program.SelectedRight = StreamerASelectedRight;
            program.LeftButtonSelectedCommand = OnStreamerALeftButtonSelectedCommand;
            program.RightButtonSelectedCommand = OnStreamerARightButtonSelectedCommand;
            program.AvailableToggleCommand = OnStreamerAAvailableToggleCommand;
            program.ToggleAvailable = StreamerAAvailable;

            // Stream B
            program = ProgramsList[5];
            program.AvailableLeft = StreamerBAvailableLeft;
            program.AvailableRight = StreamerBAvailableRight;
            program.NameLeft = StreamerBNameLeft;
            program.NameRight = StreamerBNameRight;
            program.SelectedLeft = StreamerBSelectedLeft;
            program.SelectedRight = StreamerBSelectedRight;
            program.LeftButtonSelectedCommand = OnStreamerBLeftButtonSelectedCommand;
            program.RightButtonSelectedCommand = OnStreamerBRightButtonSelectedCommand;
            program.AvailableToggleCommand = OnStreamerBAvailableToggleCommand;
            program.ToggleAvailable = StreamerBAvailable;

            // Stream C
            program = ProgramsList[6];
            program.AvailableLeft = StreamerCAvailableLeft;
            program.AvailableRight = StreamerCAvailableRight;
            program.NameLeft = StreamerCNameLeft;
            program.NameRight = StreamerCNameRight;
            program.SelectedLeft = StreamerCSelectedLeft;
            program.SelectedRight = StreamerCSelectedRight;
            program.LeftButtonSelectedCommand = OnStreamerCLeftButtonSelectedCommand;
            program.RightButtonSelectedCommand = OnStreamerCRightButtonSelectedCommand;
            program.AvailableToggleCommand = OnStreamerCAvailableToggleCommand;
            program.ToggleAvailable = StreamerCAvailable;

            // AutoPhone
            program = ProgramsList[7];
            // Fixed to true because these programs have no availability check here. Whether they
            // show as selected still depends on demo mode and the connection, through
            // AutoPhoneSelectedLeft and AutoPhoneSelectedRight.
            program.AvailableLeft = true;
            program.AvailableRight = true;
            program.NameLeft = AutoPhoneNameLeft;
            program.NameRight = AutoPhoneNameRight;
            program.SelectedLeft = AutoPhoneSelectedLeft;
            program.SelectedRight = AutoPhoneSelectedRight;
            program.LeftButtonSelectedCommand = OnAutoPhoneLeftButtonSelectedCommand;
            program.RightButtonSelectedCommand = OnAutoPhoneRightButtonSelectedCommand;

            // IPhone
            program = ProgramsList[8];
            // Same as the AutoPhone row: availability is fixed, and selection still needs demo
            // mode, a connected side and a matching index.
            program.AvailableLeft = true;
            program.AvailableRight = true;
            program.NameLeft = IPhoneNameLeft;
            program.NameRight = IPhoneNameRight;
            program.SelectedLeft = IPhoneSelectedLeft;
            program.SelectedRight = IPhoneSelectedRight;
            program.LeftButtonSelectedCommand = OnIPhoneLeftButtonSelectedCommand;
            program.RightButtonSelectedCommand = OnIPhoneRightButtonSelectedCommand;

            // BTB
            program = ProgramsList[9];
            // Same pattern for BTB, the last of the ten fixed rows. No availability toggle is
            // assigned, so this row keeps whatever the row object holds by default.
            program.AvailableLeft = true;
            program.AvailableRight = true;
            program.NameLeft = BTBNameLeft;
            program.NameRight = BTBNameRight;
            program.SelectedLeft = BTBSelectedLeft;
            program.SelectedRight = BTBSelectedRight;
            program.LeftButtonSelectedCommand = OnBTBLeftButtonSelectedCommand;
            program.RightButtonSelectedCommand = OnBTBRightButtonSelectedCommand;
        }
        #endregion
    }

}
