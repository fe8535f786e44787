/*
 * Tracks charging and battery state for the left and right instruments of the model's current
 * hearing system, and derives a home-screen state from that data. The constructor attaches to the
 * current system and re-attaches whenever the model reports a new one. Attaching subscribes to
 * each instrument's PropertyChanged and seeds the per-side battery levels and charging flags.
 * Property changes then flow into OnChargingStateChanged and OnBatteryLevelChanged, which update
 * the per-side values, report charging transitions to the tracker and raise
 * UpdateChargingStatusChanged. GetChargingHomeDisableState reads all of this together with
 * BootFromCharging, which is set once every connected instrument is charging.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Events;
using Gandalf.ViewModels;
using Side = CyveZo.App.Tracking.Gandalf.Events.Side;

namespace Gandalf.Managers.ChargingManager
{
    public class ChargingManager : IChargingManager
    {
        #region Private members

        private readonly IHearingModel _hearingModel;

        /// <summary>
        /// Replaced on each attach; the connected and paired lists and the configuration check all
        /// read from it.
        /// </summary>
        private IHearingSystem _hearingSystem;

        private bool _leftSideIsCharging;

        private bool _rightSideIsCharging;

        private bool _bootFromCharging;

        public ITracker Tracker { get; }

        /// <summary>
        /// Queried fresh on every access, so the aggregate properties always reflect the system's
        /// current instrument lists.
        /// </summary>
        private IReadOnlyList<IHearingInstrument> ConnectedHIs => _hearingSystem.GetConnectedHearingInstruments();

        private IReadOnlyList<IHearingInstrument> PairedHIs => _hearingSystem.GetPairedHearingInstruments();

        #endregion Private members

        #region Public properties

        public IHearingInstrument HiLeft { get; set; }

        public IHearingInstrument HiRight { get; set; }

        /// <summary>
        /// Written only by OnBatteryLevelChanged, in the form produced by GetBatteryLevel.
        /// </summary>
        public BatteryLevel LeftBatteryLevel { get; private set; }

        public BatteryLevel RightBatteryLevel { get; private set; }

        #endregion Public properties

        #region Events

        public event EventHandler UpdateChargingStatusChanged;

        /// <summary>
        /// Raises only when every side required by the configuration is charging. For example, a
        /// binaural system with only the left side charging raises nothing, while a left-only
        /// system raises as soon as the left side charges. Any other configuration never raises.
        /// </summary>
        public void OnUpdateChargingStatusChanged()
        {
            HearingSystemConfiguration hearingSysConfig = _hearingSystem.Configuration;
            if (((hearingSysConfig == HearingSystemConfiguration.LeftHearingInstrument) &&
                LeftSideIsCharging) ||
                ((hearingSysConfig == HearingSystemConfiguration.RightHearingInstrument) &&
                RightSideIsCharging) ||
                ((hearingSysConfig == HearingSystemConfiguration.BinauralHearingInstruments) &&
                RightSideIsCharging && LeftSideIsCharging))
            {
                UpdateChargingStatusChanged.Raise(this, EventArgs.Empty);
            }
        }

        #endregion Events

        #region Constructor

        public ChargingManager(IHearingModel hearingModel, ITracker tracker)
        {
            _hearingModel = hearingModel;
            _hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
            Tracker = tracker;
            AttachToHearingSystem(_hearingModel.CurrentHearingSystem);
        }

        #endregion Constructor

        #region Destructor

        ~ChargingManager()
        {
            _hearingModel.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;
        }

        #endregion Destructor

        #region Public methods

        public bool BatteryChargingSupported => PairedHIs.Any(x => x.BatteryChargingSupported);

        /// <summary>
        /// The Any() guard is needed because All() on an empty sequence is true; without it, having
        /// no connected instruments would count as all charging.
        /// </summary>
        public bool AllCharging => ConnectedHIs.Any() && ConnectedHIs.All(o => (o.BatteryChargingState == HIBatteryChargingState.Charging));

        public bool AnyCharging => ConnectedHIs.Any(o => (o.BatteryChargingState == HIBatteryChargingState.Charging));

        /// <summary>
        /// Uses the same empty-list guard as AllCharging.
        /// </summary>
        public bool AllFullyCharged => ConnectedHIs.Any() && ConnectedHIs.All(o => o.IsBatteryFull);

        public bool LeftSideIsCharging
        {
            get { return _leftSideIsCharging; }
            private set
            {
                // Returning early on an unchanged value means the status notification runs only on
                // a real transition.
                if (_leftSideIsCharging == value) return;
                _leftSideIsCharging = value;
                OnUpdateChargingStatusChanged();
            }
        }

        public bool RightSideIsCharging
        {
            get { return _rightSideIsCharging; }
            private set
            {
                if (_rightSideIsCharging == value) return;
                _rightSideIsCharging = value;
                OnUpdateChargingStatusChanged();
            }
        }

        /// <summary>
        /// Set to true by OnChargingStateChanged once all connected instruments charge. It is
        /// cleared when attaching to a system and when GetChargingHomeDisableState sees a
        /// connecting instrument. While set, that method reports WaitForBoot.
        /// </summary>
        public bool BootFromCharging
        {
            get => _bootFromCharging;
            set
            {
                if (value != _bootFromCharging)
                {
                    _bootFromCharging = value;
                }
            }
        }

        #endregion Public methods

        #region Private methods

        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            // Detaching first stops the old instruments' events from reaching this manager's
            // handler after the switch.
            DetachFromHearingSystem(oldHearingSystem);
            AttachToHearingSystem(newHearingSystem);
        }

        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            _hearingSystem = newHearingSystem;

            HiLeft = _hearingSystem.Left;
            HiRight = _hearingSystem.Right;

            HiLeft.PropertyChanged += OnHiPropertyChanged;
            HiRight.PropertyChanged += OnHiPropertyChanged;
            
            // PropertyChanged reports only later changes, so the current values are read once
            // here. Battery levels are read before charging state so that any tracker event raised
            // below carries the new system's level.
            OnBatteryLevelChanged(HiLeft);
            OnBatteryLevelChanged(HiRight);

            OnChargingStateChanged(HiLeft);
            OnChargingStateChanged(HiRight);

            // The boot flag starts cleared for each newly attached system, and the status check
            // runs once even if neither charging flag changed.
            BootFromCharging = false;
            OnUpdateChargingStatusChanged();
        }

        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            oldHearingSystem.Left.PropertyChanged -= OnHiPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= OnHiPropertyChanged;
        }

        private void OnHiPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HearingInstrument hearingInstrument = sender as HearingInstrument;
            // Only charging-state and battery-level changes are handled; other property names are
            // ignored.
            if (e.PropertyName == nameof(hearingInstrument.BatteryChargingState)) OnChargingStateChanged(hearingInstrument);
            if (e.PropertyName == nameof(hearingInstrument.BatteryLevel)) OnBatteryLevelChanged(hearingInstrument);            
        }

        private BatteryLevel GetBatteryLevel(IHearingInstrument hi)
        {
            if (hi == null) return BatteryLevel.NotUsed;

            int batteryLevel = hi.BatteryLevel;

            // Instruments without charging support are mapped to coarse levels. For a connected
            // instrument, a level of 1 or below gives Empty, 10 or above gives Full, and 5 gives
            // Half. A not-paired instrument gives NotUsed, and any other non-connected state gives
            // NotConnected.
            if(!hi.BatteryChargingSupported)
            {
                if (hi.State == HearingInstrumentState.NotPaired) return BatteryLevel.NotUsed;
                if (hi.State != HearingInstrumentState.Connected) return BatteryLevel.NotConnected;
                if (batteryLevel <= 1) return BatteryLevel.Empty;
                if (batteryLevel >= 10) return BatteryLevel.Full;
                return BatteryLevel.Half;
            }

            // For charging-capable instruments the raw level is cast straight to the enum, so the
            // instrument's value must line up with the BatteryLevel values.
            return (BatteryLevel) batteryLevel;
        }
           
        /// <summary>
        /// The checks run in priority order and the first match wins. Note that calling this method
        /// can clear BootFromCharging.
        /// </summary>
        public HomeDisableStateEnum GetChargingHomeDisableState()
        {
            // Covers the case where every paired instrument is connected; All() is also true when
            // nothing is paired.
            if (_hearingSystem.GetPairedHearingInstruments().All(x => x.State == HearingInstrumentState.Connected))
            {
                if (AllCharging && BatteryChargingSupported)
                {
                    // A side whose level is NotUsed does not keep the state at charging. For
                    // example, if the left side is full and the right side is NotUsed, the result
                    // is DisabledBatteriesFull.
                    if ((!HiLeft.IsBatteryFull && LeftBatteryLevel != BatteryLevel.NotUsed) ||
                        (!HiRight.IsBatteryFull && RightBatteryLevel != BatteryLevel.NotUsed))
                    {
                        return HomeDisableStateEnum.DisabledBatteriesCharging;
                    }

                    return HomeDisableStateEnum.DisabledBatteriesFull;
                }
                
                if (BootFromCharging)
                {
                    return HomeDisableStateEnum.WaitForBoot;
                }
                return HomeDisableStateEnum.Enabled;
            }
            
            // A partly connected system with no charging and no boot pending is still usable.
            if (_hearingSystem.GetPairedHearingInstruments().Any(x => x.State == HearingInstrumentState.Connected) && BootFromCharging == false && AnyCharging == false)
            {
                return HomeDisableStateEnum.Enabled;
            }
            
            if (_hearingSystem.GetPairedHearingInstruments().Any(x => x.State == HearingInstrumentState.Connecting))
            {
                // An instrument that is reconnecting ends the wait for boot.
                BootFromCharging = false;
                return HomeDisableStateEnum.Connecting;
            }
            if (_hearingSystem.GetPairedHearingInstruments().Any(x => x.State == HearingInstrumentState.Disconnected))
            {
                if (BootFromCharging)
                {
                    return HomeDisableStateEnum.WaitForBoot;
                }
                return HomeDisableStateEnum.DisabledIssue;
            }
            // Reached only when no paired instrument is connected, connecting or disconnected; at
            // that point the state falls back to the per-side charging flags.
            if (LeftSideIsCharging && RightSideIsCharging)
            {
                if (!HiLeft.IsBatteryFull || !HiRight.IsBatteryFull)
                {
                    return HomeDisableStateEnum.DisabledBatteriesCharging;
                }

                return HomeDisableStateEnum.DisabledBatteriesFull;
            }

            return HomeDisableStateEnum.NotSet;
        }

        private void OnBatteryLevelChanged(IHearingInstrument hi)
        {
            BatteryLevel batteryLevel = GetBatteryLevel(hi);

            // Any side other than Right is treated as left.
            if (hi.Side == HearingInstrumentSide.Right)
            {
                RightBatteryLevel = batteryLevel;
            }
            else
            {
                LeftBatteryLevel = batteryLevel;
            }
        }

        private void OnChargingStateChanged(IHearingInstrument hi)
        {
            // Instruments without charging support leave both the flags and the tracker untouched.
            if (!hi.BatteryChargingSupported) 
            {
                return;
            }

            bool isCharging = (hi.BatteryChargingState == HIBatteryChargingState.Charging);

            if (hi.Side == HearingInstrumentSide.Right)
            {
                // The tracker hears only about transitions, and each event carries the side's
                // stored battery level at that moment.
                if (RightSideIsCharging != isCharging)
                {
                    RightSideIsCharging = isCharging;
                    Tracker.ChargingEvent().BatteryChargingChanged(Side.Right, (int)RightBatteryLevel, RightSideIsCharging ? ChargingStatus.ChargingStarted : ChargingStatus.ChargingStopped);
                }
            }
            else
            {
                if (LeftSideIsCharging != isCharging)
                {
                    LeftSideIsCharging = isCharging;
                    Tracker.ChargingEvent().BatteryChargingChanged(Side.Left, (int)LeftBatteryLevel, LeftSideIsCharging ? ChargingStatus.ChargingStarted : ChargingStatus.ChargingStopped);
                }
            }

            // This is evaluated on every call for charging-capable instruments, not just on
            // transitions. Once set, the flag stays set until an attach or a connecting instrument
            // clears it.
            if (AllCharging) BootFromCharging = true;   
        }

        #endregion Private methods
    }
}
