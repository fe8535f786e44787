/*
 * Base view model that watches the current hearing system's left and right instruments, the smart
 * adjustment manager and the program manager, and forwards their change notifications to virtual
 * hooks that subclasses override. Every property change enters through
 * DelayedHearingSystemPropertyListener, which keeps the per-side connection text current and then
 * either dispatches to HearingSystemPropertyListener at once or queues the change while
 * DelayHearingUpdates runs a handler, replaying the queue afterwards. All subscriptions are weak;
 * they are swapped when the program manager or the hearing system instance changes and released by
 * Dispose. Volume and mute setters first force each affected side's selected program to match the
 * program manager's available index, then delegate to the volume manager. IsSilent and
 * IsSideSilent decide audibility from live volumes for the selected program and from last-known
 * volumes otherwise.
 */
namespace Gandalf.Home
{
    using Gandalf.Home.SmartAdjust;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using MvvmCross.Navigation;
    using MvvmCross.Plugin.Messenger;
    using MvvmCross.ViewModels;
    using MvvmCross.WeakSubscription;
    using CyveZo.App.Common;
    using CyveZo.App.Common.Logging;
    using CyveZo.App.Model;
    using CyveZo.App.Model.Auracast;
    using CyveZo.App.Model.Auracast.Manager;
    using CyveZo.App.Tracking;
    using CyveZo.App.Tracking.Gandalf;
    using CyveZo.App.Tracking.Gandalf.Extensions;
    using CyveZo.App.Tracking.Gandalf.Events;
    using Gandalf.Managers;
    using Gandalf.Managers.VolumeManager;

    public class HIConnectedViewModel : MvxViewModel, IDisposable
    {
        #region Privates
        /// <summary>
        /// Shared by all instances; used here only to trace forced program changes in
        /// EnsureLeftProgram and EnsureRightProgram.
        /// </summary>
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<HIConnectedViewModel>();

        /// <summary>
        /// True only while DelayHearingUpdates is running its handler; while set, incoming property
        /// changes are queued in deferredActions instead of dispatched.
        /// </summary>
        private bool delayActions;
        /// <summary>
        /// Holds the text of the left instrument's State, updated before the delay check so it
        /// stays current even while dispatch is deferred.
        /// </summary>
        private string leftConnectionState;
        private string rightConnectionState;

        /// <summary>
        /// Handles for the weak subscriptions; each must be disposed and nulled before being
        /// replaced, or the old source keeps calling into this view model.
        /// </summary>
        private MvxWeakEventSubscription<IHearingModel, HearingSystemChangedEventArgs> weakHearingModelChanged;
        private MvxGeneralEventSubscription weakProgramReference;
        private MvxGeneralEventSubscription availableProgramCollectionChanged;
        private MvxNotifyPropertyChangedEventSubscription weakPropertyChangedLeft;
        private MvxNotifyPropertyChangedEventSubscription weakPropertyChangedRight;
        private MvxNotifyPropertyChangedEventSubscription weakSmartManagerChanged;

        private MvxNotifyCollectionChangedEventSubscription availableProgramCollectionChangedSubscription;

        /// <summary>
        /// Written only through the ProgramManager setter so the three program-manager
        /// subscriptions always follow the current instance.
        /// </summary>
        private IProgramManager _programManager;
        internal IHearingModel hearingModel;

        private readonly IVolumeManager _volumeManager;
        protected readonly ITracker Tracker;

        /// <summary>
        /// Suppresses finalization first, then releases subscriptions through Dispose(true).
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// The finalizer passes false, so subscriptions are released only by an explicit Dispose.
        /// Setting ProgramManager to null first disposes and nulls the program-manager
        /// subscriptions, so the later DisposeIt calls for those fields find null and return.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!disposing) return;

            ProgramManager = null;

            DisposeIt(ref weakProgramReference);
            DisposeIt(ref weakHearingModelChanged);
            DisposeIt(ref weakPropertyChangedLeft);
            DisposeIt(ref weakPropertyChangedRight);
            DisposeIt(ref weakSmartManagerChanged);
            DisposeIt(ref availableProgramCollectionChangedSubscription);
        }

        /// <summary>
        /// Takes the field by reference so the field itself is cleared; a second call on the same
        /// field does nothing.
        /// </summary>
        private static void DisposeIt<T>(ref T d) where T : IDisposable
        {
            if (d == null) return;
            d.Dispose();
            d = default;
        }

        /// <summary>
        /// Each entry is a two-element array of sender and PropertyChangedEventArgs, kept in
        /// arrival order; DelayHearingUpdates hands the list off and replaces it with a new one.
        /// </summary>
        private List<object[]> deferredActions = new List<object[]>();

        /// <summary>
        /// ProgramManager is assigned through its setter so its subscriptions are created here. The
        /// left and right subscriptions bind to the instruments of the hearing system current at
        /// construction; SwitchDemoLiveModel rebinds them when the system instance changes. Smart
        /// manager changes share the same listener, but HearingSystemPropertyListener only acts on
        /// senders that are IHearingInstrument.
        /// </summary>
        public HIConnectedViewModel(IVolumeManager volumeManager)
        {
            _volumeManager = volumeManager;
            Tracker = MvvmCross.Mvx.IoCProvider.Resolve<ITracker>();
            AuracastManager = MvvmCross.Mvx.IoCProvider.GetSingleton<IAuracastManager>();
            ProgramManager = MvvmCross.Mvx.IoCProvider.GetSingleton<IProgramManager>();
            ChargingManager = MvvmCross.Mvx.IoCProvider.GetSingleton<IChargingManager>();
            SmartManager = MvvmCross.Mvx.IoCProvider.GetSingleton<ISmartAdjustmentManager>();
            hearingModel = MvvmCross.Mvx.IoCProvider.GetSingleton<IHearingModel>();

            weakHearingModelChanged = new MvxWeakEventSubscription<IHearingModel, HearingSystemChangedEventArgs>(hearingModel,
                nameof(hearingModel.HearingSystemChanged),
                SwitchDemoLiveModel);
            weakPropertyChangedLeft =
                hearingModel.CurrentHearingSystem.Left.WeakSubscribe(DelayedHearingSystemPropertyListener);
            weakPropertyChangedRight =
                hearingModel.CurrentHearingSystem.Right.WeakSubscribe(DelayedHearingSystemPropertyListener);
            weakSmartManagerChanged = SmartManager.WeakSubscribe(DelayedHearingSystemPropertyListener);
        }

        ~HIConnectedViewModel()
        {
            Dispose(false);
        }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the new text differs from the stored one.
        /// </summary>
        public string LeftConnectionState
        {
            get => leftConnectionState;
            set => SetProperty(ref leftConnectionState, value, nameof(LeftConnectionState));
        }

        public string RightConnectionState
        {
            get => rightConnectionState;
            set => SetProperty(ref rightConnectionState, value, nameof(RightConnectionState));
        }

        #region Properties

        /// <summary>
        /// Read from the model on each access, so it follows a switch between demo and live
        /// systems.
        /// </summary>
        internal IHearingSystem HearingSystem => hearingModel?.CurrentHearingSystem;
        internal ISmartAdjustmentManager SmartManager { get; private set; }
        internal IChargingManager ChargingManager { get; private set; }

        internal IAuracastManager AuracastManager { get; private set; }

        /// <summary>
        /// Old subscriptions are disposed before the field is replaced, and new ones are created
        /// only for a non-null value, so assigning null detaches completely. The two events are
        /// looked up by name on IProgramManager, so these strings must match the interface's event
        /// names.
        /// </summary>
        public IProgramManager ProgramManager
        {
            get => _programManager;
            set
            {
                if (_programManager != null)
                {
                    weakProgramReference.Dispose();
                    weakProgramReference = null;
                    availableProgramCollectionChanged?.Dispose();
                    availableProgramCollectionChanged = null;
                    availableProgramCollectionChangedSubscription?.Dispose();
                    availableProgramCollectionChangedSubscription = null;
                }

                _programManager = value;

                if (_programManager != null)
                {
                    weakProgramReference = typeof(IProgramManager).GetEvent("ProgramSelectionChanged")
                        .WeakSubscribe(_programManager, ProgramSelectionChanged);
                    availableProgramCollectionChanged = typeof(IProgramManager).GetEvent("AvailableProgramCollectionChanged")
                        .WeakSubscribe(_programManager, AvailableCollectionChanged);
                    // Subscribes to the collection object itself; when the manager reports a new
                    // collection, AvailableCollectionChanged moves this subscription to whatever
                    // collection the property then holds.
                    availableProgramCollectionChangedSubscription =
                        _programManager.AvailableProgramDefinitions
                            .WeakSubscribe(AvailableProgramCollectionChanged);
                }

            }
        }
        #endregion

        #region public Methods

        /// <summary>
        /// Example: if the left instrument's State changes to Connected during DelayHearingUpdates,
        /// LeftConnectionState is updated immediately while the dispatch is queued. Any instrument
        /// whose Side is not Left updates RightConnectionState.
        /// </summary>
        public void DelayedHearingSystemPropertyListener(object sender, PropertyChangedEventArgs pce)
        {
            if (pce.PropertyName == "State")
            {
                if (sender is IHearingInstrument instrument)
                {
                    if (instrument.Side == HearingInstrumentSide.Left) LeftConnectionState = instrument.State.ToString();
                    else RightConnectionState = instrument.State.ToString();
                }
            }

            if (delayActions)
            {
                deferredActions.Add(new[] { sender, pce });
                return;
            }
            HearingSystemPropertyListener(sender, pce);
        }

        /// <summary>
        /// The handler runs inside NotifyPropertyChangedBase.BeginUpdating/EndUpdating with queuing
        /// switched on. The queue is handed off only if the handler completes; if it throws, the
        /// flag is still cleared and EndUpdating still called, the exception propagates, and the
        /// queued entries stay in deferredActions to be replayed by the next successful call.
        /// </summary>
        public void DelayHearingUpdates(Action handler)
        {
            delayActions = true;
            List<object[]> updatedCompletelist;
            try
            {
                NotifyPropertyChangedBase.BeginUpdating();
                handler();

                updatedCompletelist = deferredActions;
                deferredActions = new List<object[]>();
            }
            finally
            {
                delayActions = false;
                NotifyPropertyChangedBase.EndUpdating();
            }

            if (updatedCompletelist != null && updatedCompletelist.Count > 0)
            {
                // Replay happens after the flag is cleared, so notifications raised during replay
                // are dispatched immediately rather than queued. Duplicate notifications are
                // replayed once per occurrence.
                foreach (var argsArray in updatedCompletelist)
                {
                    HearingSystemPropertyListener(argsArray[0], argsArray[1] as PropertyChangedEventArgs);
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Runs when the model replaces its hearing system: drops the subscriptions to the old left
        /// and right instruments and subscribes to the new ones, so only the current system's
        /// instruments reach the listener.
        /// </summary>
        private void SwitchDemoLiveModel(object sender, HearingSystemChangedEventArgs eventArgs)
        {
            if (weakPropertyChangedLeft != null)
            {
                weakPropertyChangedLeft.Dispose();
                weakPropertyChangedRight.Dispose();
            }

            // Interface-typed operands compare by reference, so the demo-mode event is tracked
            // only when the instance actually changes; it reports Enter when the model now reports
            // demo mode and Exit otherwise.
            if (eventArgs.NewSystem != eventArgs.OldSystem)
            {
                Tracker.DemoModeEvent().TransitionChanged(
                    hearingModel.DemoMode ? DemoModeTransition.Enter : DemoModeTransition.Exit);
            }
            weakPropertyChangedLeft = eventArgs.NewSystem.Left.WeakSubscribe(DelayedHearingSystemPropertyListener);
            weakPropertyChangedRight = eventArgs.NewSystem.Right.WeakSubscribe(DelayedHearingSystemPropertyListener);
        }

        /// <summary>
        /// Senders that are not hearing instruments are ignored. For a connected instrument the two
        /// switches are independent, so one property can hit both: a MixInState change calls
        /// MicrophoneVolumeChanged and then MixInStateChanged. For an instrument in any other state
        /// only State changes are forwarded, which is how disconnections reach ConnectivityChanged.
        /// </summary>
        internal virtual void HearingSystemPropertyListener(object sender, PropertyChangedEventArgs pce)
        {
            if (!(sender is IHearingInstrument instrument)) return;

            if (instrument.State == HearingInstrumentState.Connected)
            {
                switch (pce.PropertyName)
                {
                    case "State":
                        ConnectivityChanged(instrument);
                        break;
                    case "MicrophoneVolume":
                    case "DeviceVolume":
                    case "IsDeviceConnected":
                    case "MixInState":
                        MicrophoneVolumeChanged(instrument);
                        break;
                    case "SelectedProgramIndex":
                        SelectedProgramChangedFromHI(instrument);
                        break;
                    case "BatteryChargingState":
                        BatteryChargingStateChanged(instrument);
                        break;
                    case "BatteryLevel":
                        BatteryLevelChanged(instrument);
                        break;
                }

                switch (pce.PropertyName)
                {
                    case "MixInState":
                        MixInStateChanged(instrument);
                        break;
                    case "GainInfo":
                        GainInfoChanged(instrument);
                        break;
                    case "OngoingProgramChange":
                        // ProgramChangedCompleted is called only when the flag reads false. A
                        // change of the flag to true is ignored.
                        if (!instrument.OngoingProgramChange)
                        {
                            ProgramChangedCompleted(instrument);
                        }
                        break;
                    case "DefaultFeatureValuesChanged":
                        DefaultFeatureValuesChanged(instrument);
                        break;
                }

            }
            else
            {
                if (pce.PropertyName == "State")
                    ConnectivityChanged(instrument);
            }
        }

        /// <summary>
        /// This and the following empty hooks do nothing here; subclasses override them to react to
        /// the dispatched changes.
        /// </summary>
        internal virtual void BatteryChargingStateChanged(IHearingInstrument instrument)
        {
        }

        internal virtual void BatteryLevelChanged(IHearingInstrument instrument)
        {
        }

        internal virtual void ProgramChangedCompleted(IHearingInstrument instrument)
        {
        }

        internal virtual void MixInStateChanged(IHearingInstrument instrument)
        {
        }

        internal virtual void DefaultFeatureValuesChanged(IHearingInstrument instrument)
        {
        }

        internal virtual void GainInfoChanged(IHearingInstrument instrument)
        {
        }

        internal virtual void SoundEnhanceValueChanged(IHearingInstrument instrument, IProgram program)
        {
        }

        /// <summary>
        /// Called for every State change, connected or not. Tells the smart manager it is
        /// disconnected when no instrument remains connected or when the instruments report
        /// charging; otherwise it does nothing.
        /// </summary>
        internal virtual void ConnectivityChanged(IHearingInstrument hearingInstrument)
        {
            if (!HearingSystem.AnyConnectedHearingInstruments() || HearingSystem.IsHIsCharging())
            {
                SmartManager.Disconnected();
            }
        }

        /// <summary>
        /// Moves the collection subscription to the manager's current collection and then raises a
        /// synthetic Reset, so the override re-reads the whole list. If the manager or its
        /// collection is null, the subscription stays null and no Reset is raised.
        /// </summary>
        internal virtual void AvailableCollectionChanged(object source, EventArgs args)
        {
            availableProgramCollectionChangedSubscription?.Dispose();
            availableProgramCollectionChangedSubscription = null;
            if (_programManager?.AvailableProgramDefinitions != null)
            {
                availableProgramCollectionChangedSubscription =
                    _programManager.AvailableProgramDefinitions.WeakSubscribe(AvailableProgramCollectionChanged);
                AvailableProgramCollectionChanged(_programManager.AvailableProgramDefinitions,
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        internal virtual void SelectedProgramChangedFromHI(IHearingInstrument hearingInstrument)
        {
        }

        internal virtual void MicrophoneVolumeChanged(IHearingInstrument hearingInstrument)
        {
        }

        internal virtual void ProgramSelectionChanged(object source, EventArgs args)
        {
        }

        internal virtual void AvailableProgramCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Returns false as soon as one audible source is found and true otherwise; a side that is
        /// not connected counts as silent, so two disconnected sides give true. For a side whose
        /// selected program is the given one, the instrument's live volumes are checked; otherwise
        /// the program's last-known volumes. Device volume counts only when the program HasDevice.
        /// Example: left connected with lip selected, lip HasDevice, device muted, microphone
        /// unmuted gives false from the microphone check.
        /// </summary>
        internal bool IsSilent(IHearingInstrument li, IHearingInstrument hi, IProgram lip, IProgram hip)
        {
            if (li.State == HearingInstrumentState.Connected)
            {
                if (li.SelectedProgram == lip)
                {
                    if (lip.HasDevice)
                    {
                        if (li.DeviceVolume.Muted == false)
                        {
                            return false;
                        }
                    }

                    if (li.MicrophoneVolume.Muted == false)
                    {
                        return false;
                    }
                }
                else
                {
                    if (lip.HasDevice)
                    {
                        if (lip.LastKnownDeviceVolume.Muted == false)
                        {
                            return false;
                        }
                    }

                    if (lip.LastKnownMicrophoneVolume.Muted == false)
                    {
                        return false;
                    }
                }
            }

            if (hi.State == HearingInstrumentState.Connected)
            {
                if (hi.SelectedProgram == hip)
                {
                    if (hip.HasDevice)
                    {
                        if (hi.DeviceVolume.Muted == false)
                        {
                            return false;
                        }
                    }

                    if (hi.MicrophoneVolume.Muted == false)
                    {
                        return false;
                    }
                }
                else
                {
                    if (hip.HasDevice)
                    {
                        if (hip.LastKnownDeviceVolume.Muted == false)
                        {
                            return false;
                        }
                    }

                    if (hip.LastKnownMicrophoneVolume.Muted == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same rules as IsSilent for a single side; IsSilent gives the same result as IsSideSilent
        /// for the left pair combined by AND with IsSideSilent for the right pair.
        /// </summary>
        protected bool IsSideSilent(IHearingInstrument hi, IProgram program)
        {
            if (hi.State == HearingInstrumentState.Connected)
            {
                if (hi.SelectedProgram == program)
                {
                    if (program.HasDevice)
                    {
                        if (hi.DeviceVolume.Muted == false)
                        {
                            return false;
                        }
                    }

                    if (hi.MicrophoneVolume.Muted == false)
                    {
                        return false;
                    }
                }
                else
                {
                    if (program.HasDevice)
                    {
                        if (program.LastKnownDeviceVolume.Muted == false)
                        {
                            return false;
                        }
                    }

                    if (program.LastKnownMicrophoneVolume.Muted == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Both sides are aligned to their available programs before the volume manager is called.
        /// Unmuting goes through SetMicrophoneUnmute, while muting passes true to
        /// SetMicrophoneMute.
        /// </summary>
        internal void SetMicrophoneMuteBoth(bool muted)
        {
            EnsureLeftProgram();
            EnsureRightProgram();
            if (!muted)
            {
                _volumeManager.SetMicrophoneUnmute(VolumeSide.All);
            }
            else
            {
                _volumeManager.SetMicrophoneMute(VolumeSide.All, true);
            }
        }

        /// <summary>
        /// Aligns only the left program before muting or unmuting the left microphone.
        /// </summary>
        internal void SetMicrophoneMuteLeft(bool muted)
        {
            EnsureLeftProgram();
            _volumeManager.SetMicrophoneMute(VolumeSide.Left, muted);
        }

        internal void SetMicrophoneMuteRight(bool muted)
        {
            EnsureRightProgram();
            _volumeManager.SetMicrophoneMute(VolumeSide.Right, muted);
        }

        /// <summary>
        /// Same pattern as SetMicrophoneMuteBoth, applied to device volume.
        /// </summary>
        internal void SetDeviceMuteBoth(bool muted)
        {
            EnsureLeftProgram();
            EnsureRightProgram();
            if (!muted)
            {
                _volumeManager.SetDeviceUnmute(VolumeSide.All);
            }
            else
            {
                _volumeManager.SetDeviceMute(VolumeSide.All, true);
            }
        }

        /// <summary>
        /// Writes to the instrument only when AvailableIndexLeft is within 0 to Count minus 1 and
        /// that definition's Index differs from the instrument's SelectedProgramIndex. Example:
        /// AvailableIndexLeft 2, definition 2 has Index 5, instrument on 3, so the instrument is
        /// set to 5; an index of -1 or one past the end changes nothing.
        /// </summary>
        internal void EnsureLeftProgram()
        {
            if (ProgramManager.AvailableIndexLeft >= 0 &&
                ProgramManager.AvailableIndexLeft < ProgramManager.AvailableProgramDefinitions.Count &&
                ProgramManager.AvailableProgramDefinitions[ProgramManager.AvailableIndexLeft].Index !=
                (int)hearingModel.CurrentHearingSystem.Left.SelectedProgramIndex)
            {
                logger.Trace("Force setting Left to {0}",
                    (ProgramIndex)ProgramManager.AvailableProgramDefinitions[ProgramManager.AvailableIndexLeft].Index);
                hearingModel.CurrentHearingSystem.Left.SelectedProgramIndex =
                    (ProgramIndex)(int)ProgramManager.AvailableProgramDefinitions[ProgramManager.AvailableIndexLeft]
                        .Index;
            }
        }

        /// <summary>
        /// Mirror of EnsureLeftProgram using AvailableIndexRight and the right instrument.
        /// </summary>
        internal void EnsureRightProgram()
        {
            if (ProgramManager.AvailableIndexRight >= 0 &&
                ProgramManager.AvailableIndexRight < ProgramManager.AvailableProgramDefinitions.Count &&
                ProgramManager.AvailableProgramDefinitions[ProgramManager.AvailableIndexRight].Index !=
                (int)hearingModel.CurrentHearingSystem.Right.SelectedProgramIndex)
            {
                logger.Trace("Force setting Right to {0}",
                    (ProgramIndex)ProgramManager.AvailableProgramDefinitions[ProgramManager.AvailableIndexRight].Index);

                hearingModel.CurrentHearingSystem.Right.SelectedProgramIndex =
                    (ProgramIndex)(int)ProgramManager.AvailableProgramDefinitions[ProgramManager.AvailableIndexRight]
                        .Index;
            }
        }

        /// <summary>
        /// One-sided setters align only that side's program before delegating, leaving the other
        /// side untouched.
        /// </summary>
        internal void SetDeviceMuteLeft(bool muted)
        {
            EnsureLeftProgram();
            _volumeManager.SetDeviceMute(VolumeSide.Left, muted);
        }

        internal void SetDeviceMuteRight(bool muted)
        {
            EnsureRightProgram();
            _volumeManager.SetDeviceMute(VolumeSide.Right, muted);
        }

        /// <summary>
        /// The volume value is passed through unchanged; no range check is made here.
        /// </summary>
        internal void SetMicrophoneVolumeBoth(int volume)
        {
            EnsureLeftProgram();
            EnsureRightProgram();
            _volumeManager.SetMicrophoneVolume(VolumeSide.All, volume);
        }

        internal void SetMicrophoneVolumeLeft(int volume)
        {
            EnsureLeftProgram();
            _volumeManager.SetMicrophoneVolume(VolumeSide.Left, volume);
        }

        internal void SetMicrophoneVolumeRight(int volume)
        {
            EnsureRightProgram();
            _volumeManager.SetMicrophoneVolume(VolumeSide.Right, volume);
        }

        internal void SetDeviceVolumeBoth(int volume)
        {
            EnsureLeftProgram();
            EnsureRightProgram();
            _volumeManager.SetDeviceVolume(VolumeSide.All, volume);
        }

        internal void SetDeviceVolumeLeft(int volume)
        {
            EnsureLeftProgram();
            _volumeManager.SetDeviceVolume(VolumeSide.Left, volume);
        }

        internal void SetDeviceVolumeRight(int volume)
        {
            EnsureRightProgram();
            _volumeManager.SetDeviceVolume(VolumeSide.Right, volume);
        }

        /// <summary>
        /// These getters read the current system's live CurrentVolume directly, whatever the
        /// instrument's connection state.
        /// </summary>
        internal int GetDeviceVolumeRight()
        {
            return hearingModel.CurrentHearingSystem.Right.DeviceVolume.CurrentVolume;
        }

        internal int GetDeviceVolumeLeft()
        {
            return hearingModel.CurrentHearingSystem.Left.DeviceVolume.CurrentVolume;
        }

        internal int GetMicrophoneVolumeRight()
        {
            return hearingModel.CurrentHearingSystem.Right.MicrophoneVolume.CurrentVolume;
        }

        internal int GetMicrophoneVolumeLeft()
        {
            return hearingModel.CurrentHearingSystem.Left.MicrophoneVolume.CurrentVolume;
        }
        #endregion
    }
    #endregion
}
