/*
 * Coordinates program changes across a pair of hearing instruments with a two-state machine shared
 * through static members. The idle state either applies a change at once or hands over to the
 * waiting state, which starts a 2500 ms timer. While waiting, a repeat on the same side restarts
 * the timer, and a change from the other side is applied immediately. When the timer expires, the
 * accumulated change is applied. Each applied change passes the sides pending in HiSideChanged to
 * OnProgramSelectionChanged on the shared ProgramManager, clears them and returns to idle;
 * constructing ProgramState stores the manager and forces idle.
 */
using System;
using System.Collections.Generic;
using CyveZo.App.Common;
using CyveZo.App.Model;

namespace Gandalf.Managers.ProgramManager
{
    public class ProgramState
    {
        /// <summary>
        /// This field is static and overwritten by every transition, so both states act on
        /// whichever manager was passed most recently.
        /// </summary>
        private static ProgramManager _programManager;

        /// <summary>
        /// Combined with | and tested with &amp;, so it accumulates every side that changed since
        /// the last applied change.
        /// </summary>
        public static SideDidProgramChange HiSideChanged { get; set; }

        public static IProgramState ProgramChangeState { get; private set; }

        public ProgramState(ProgramManager model)
        {
            _programManager = model;

            // Creating any ProgramState forces the shared machine back to idle.
            ProgramChangeState = ProgramStateIdle.Instance;
        }

        public bool IsProgramStateInIdle()
        {
            return ProgramChangeState == ProgramStateIdle.Instance;
        }

        public static SideDidProgramChange GetProgramChangingSide(HearingInstrumentSide side)
        {
            // Any side other than LEFT maps to Right.
            return (side == HearingInstrumentSide.LEFT) ? SideDidProgramChange.Left : SideDidProgramChange.Right;
        }

        public class ProgramStateIdle : IProgramState
        {
            // In case this is EEE. If so, the selection should go through, no matter the state of the other side.
            private readonly Dictionary<HearingInstrumentSide, bool> _passThrough = new Dictionary<HearingInstrumentSide, bool>();

            private ProgramStateIdle()
            {
                _passThrough[HearingInstrumentSide.LEFT] = false;
                _passThrough[HearingInstrumentSide.RIGHT] = false;
            }

            public static readonly ProgramStateIdle Instance = new ProgramStateIdle();

            public void TransitionToNextState(IProgramManager manager, HearingInstrumentSide side)
            {
                // Only the concrete ProgramManager is accepted, because its instrument fields are
                // read below; anything else throws ArgumentException.
                _programManager = manager as ProgramManager ?? throw new ArgumentException("Should convert and fully use IProgramManager instead.", nameof(manager));

                IHearingInstrument hiChanging, hiWaitingForService;
                // For a LEFT change, the right instrument is taken as hiChanging and the left as
                // hiWaitingForService, and the reverse for any other side.
                if (side == HearingInstrumentSide.LEFT)
                {
                    hiChanging = _programManager.hiRight;
                    hiWaitingForService = _programManager.hiLeft;
                }
                else
                {
                    hiChanging = _programManager.hiLeft;
                    hiWaitingForService = _programManager.hiRight;
                }

                // If the instrument on the requested side is disconnected, nothing is recorded and
                // the state stays idle.
                if (hiWaitingForService.State == HearingInstrumentState.Disconnected)
                {
                    return;
                }

                // Remember that a program was changed while this Side was in view/usage.
                HiSideChanged |= GetProgramChangingSide(side);
                var hearingSystemConfiguration = _programManager.hearingSystem.Configuration;
                // The change is applied immediately when the opposite instrument is disconnected
                // or fitting-connected, when this side's pass-through flag is set, or when the
                // hearing system has either of the two listed configurations; otherwise the state
                // waits for the other side.
                if ((hiChanging.State == HearingInstrumentState.Disconnected) ||
                    (hiChanging.State == HearingInstrumentState.FittingConnected) ||
                    (_passThrough[side] == true) ||
                    (hearingSystemConfiguration == HearingSystemConfiguration.Google) ||
                    (hearingSystemConfiguration == HearingSystemConfiguration.GoogleBinaural))
                {
                    // No waiting on service - execute.
                    _passThrough[side] = false;
                    // The pass-through flag was cleared just before, so later changes on this side
                    // again depend on the other conditions.
                    _programManager.OnProgramSelectionChanged(HiSideChanged);
                    HiSideChanged = SideDidProgramChange.None;
                    ProgramChangeState = Instance;
                    return;
                }

                // Accept is called while ProgramChangeState is still idle, which is what makes the
                // waiting state start its timer.
                ProgramStateWaitingOnOther.Instance.Accept(this);
                ProgramChangeState = ProgramStateWaitingOnOther.Instance;
            }

            public void Accept(IProgramState previousState)
            {
            }

            public void ResetStateMachine()
            {
                ProgramChangeState = Instance;

                // When disconnecting, we pass through arbitrary number of program changes.
                _passThrough[HearingInstrumentSide.LEFT] = true;
                // Setting both flags lets the next change on each side go through without waiting.
                _passThrough[HearingInstrumentSide.RIGHT] = true;
            }
        }

        public class ProgramStateWaitingOnOther : MvvmCross.ViewModels.MvxViewModel, IProgramState
        {
            /// <summary>
            ///     Wait *ProgramChangeDelay ms before executing a program change.
            /// </summary>
            public const int ProgramChangeDelay = 2500;

            /// <summary>
            ///     Wait a small period after a program change before allowing a user to manually change the volume.
            /// </summary>
            private const int VolumeChangingDelay = 200;

            /// <summary>
            /// A single timer serves the single instance, and its delay is fixed at
            /// ProgramChangeDelay.
            /// </summary>
            private readonly Timer _programChangingTimer = new Timer(TimeSpan.FromMilliseconds(ProgramChangeDelay));

            private ProgramStateWaitingOnOther()
            {
                _programChangingTimer.timerExpired += ProgramChangingTimerExpired;
            }

            public static readonly ProgramStateWaitingOnOther Instance = new ProgramStateWaitingOnOther();

            private void ProgramChangingTimerExpired(object sender, EventArgs e)
            {
                // Runs on timer expiry, applies whatever sides accumulated in HiSideChanged and
                // returns the machine to idle.
                ProgramChangeState = ExecuteProgramChanged();
            }

            private IProgramState ExecuteProgramChanged()
            {   // Ready to execute program change.
                _programManager.OnProgramSelectionChanged(HiSideChanged);

                HiSideChanged = SideDidProgramChange.None;
                ProgramStateIdle.Instance.Accept(this);
                return ProgramStateIdle.Instance;
            }

            public void TransitionToNextState(IProgramManager manager, HearingInstrumentSide side)
            {
                _programManager = manager as ProgramManager ?? throw new ArgumentException("Should convert and fully use IProgramManager instead.", nameof(manager));

                var programChangingSide = GetProgramChangingSide(side);

                // A repeated change on a side that is already pending restarts the 2500 ms wait
                // and keeps this state, so rapid repeats collapse into one applied change.
                if ((ProgramChangeState == this) && (HiSideChanged & programChangingSide) == programChangingSide)
                {
                    // Set program again - restart the timer
                    _programChangingTimer.Restart();
                    ProgramChangeState = Instance;
                    return;
                }

                // Stop the timer in case we are waiting.
                _programChangingTimer.StopTimer();

                // Either the repeated program change was to a different side, no state change, or this is the first program change.
                HiSideChanged |= programChangingSide;

                // A change from the other side while waiting, or a call when this state is not
                // current, stops the timer and applies at once; for example, left pending plus
                // right arriving gives Left|Right in one OnProgramSelectionChanged call.
                ProgramChangeState = ExecuteProgramChanged();
            }

            public void Accept(IProgramState previousState)
            {
                // Only an entry from idle starts the timer; any other caller leaves it unchanged.
                if (previousState == ProgramStateIdle.Instance)
                {
                    _programChangingTimer.StartTimer();
                }
            }

            public void ResetStateMachine()
            {
                // Drops pending sides and stops the timer, then resets idle, which also sets both
                // pass-through flags.
                HiSideChanged = SideDidProgramChange.None;
                _programChangingTimer.StopTimer();
                ProgramStateIdle.Instance.ResetStateMachine();
            }
        }
    }
}
