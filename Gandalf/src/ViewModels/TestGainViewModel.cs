/*
 * Shows the gain settings of the current hearing system to a bound view, and turns slider and
 * selector input from that view into gain changes on each connected hearing instrument. The
 * constructor gets the hearing model singleton, subscribes to its hearing system switch, and
 * attaches to the left and right instruments. Changes to an instrument's State, GainInfo or
 * ApplyingRemoteFineTuningPackage are raised again as change notices for every derived property
 * here. Reads come from one instrument that the hearing system picks. Writes fetch the GainInfo of
 * each connected instrument, change it and store it back. The selected gain handle index is state
 * shared by the handle getter and the two handle slider handlers.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using MvvmCross;
using CyveZo.App.Model;
using CyveZo.App.Common;
using CyveZo.XPlatform.Logging;
using Tracking;
using System.ComponentModel;
using Nito.AsyncEx;
using CyveZo.App.HI.BaseTypes;

namespace Gandalf.ViewModels
{
    public class TestGainViewModel : MvxViewModel
    {
        private IHearingModel hearingModel;
        private IHearingSystem hearingSystem;
        /// <summary>
        /// Left and right instruments are cached when the view model attaches to a hearing system,
        /// so ResetGainAllowed can compare both with their defaults. They are replaced whenever the
        /// current hearing system changes.
        /// </summary>
        private IHearingInstrument hiLeft;
        private IHearingInstrument hiRight;
        /// <summary>
        /// Index into the GainHandles list of the displayed instrument. Only the
        /// SelectedGainHandleIndex setter changes it, so it is never negative, but it can go past
        /// the end if an instrument's handle list later shrinks.
        /// </summary>
        private int selectedGainHandleIndex = 0;

 #region Command Properties

        public MvxCommand OnResetGainCommand { get; private set; }
        public MvxCommand<float> OnBassSliderChangedCommand { get; private set; }
        public MvxCommand<float> OnMiddleSliderChangedCommand { get; private set; }
        public MvxCommand<float> OnTrebleSliderChangedCommand { get; private set; }
        public MvxCommand<float> OnGainHandleSoftSliderChangedCommand { get; private set; }
        public MvxCommand<float> OnGainHandleLoudSliderChangedCommand { get; private set; }
        /// <summary>
        /// The band range of -24 to 24 is only exposed for binding. The bass, middle and treble
        /// handlers pass slider values on without clamping them to it.
        /// </summary>
        public int MinGainBandValue { get => -24; }
        public int MaxGainBandValue { get => 24; }

        #endregion

        #region Gain Reset
        /// <summary>
        /// Builds the default gain for one instrument from its own Info, so left and right defaults
        /// can differ.
        /// </summary>
        private static GainInfo DefaultGainInfo(IHearingInstrument hearingInstrument)
        {
            return GainInfo.Default(hearingInstrument.Info);
        }

        /// <summary>
        /// True only while the whole system is connected and at least one side differs from its own
        /// default. For example, left at default and right with changed bass gives true.
        /// </summary>
        public bool ResetGainAllowed
        {
            get {
                return hearingSystem.HearingSystemFullyConnected() && 
                    (hiLeft.GainInfo != DefaultGainInfo(hiLeft) || hiRight.GainInfo != DefaultGainInfo(hiRight));
            }
        }
        #endregion

        #region Gain info
        public GainInfo GainInfo
        {
            get
            {
                // The instrument with the best available state is read. If even that one is
                // Unknown, the values it reports are not used, and the defaults for its Info are
                // shown instead.
                IHearingInstrument connectedHi = hearingSystem.GetHearingInstrumentWithBestAvailableState();
                if (connectedHi.State != HearingInstrumentState.Unknown) {
                    return connectedHi.GainInfo;
                } else {
                    return DefaultGainInfo(connectedHi);
                }
            }
        }
        #endregion

        #region Gain Adjustments

        /// <summary>
        /// Bass and treble need only full connection. Middle, cutoff, crossover and handles also
        /// need the connected instrument to report support.
        /// </summary>
        public bool GainAdjustmentAllowedBassTreble
        {
            get { return hearingSystem.HearingSystemFullyConnected(); }
        }

        public bool GainAdjustmentAllowedMiddle
        {
            get
            {
                if (!hearingSystem.HearingSystemFullyConnected()) {
                    return false;
                }
                IHearingInstrument connectedHi = hearingSystem.GetConnectedHearingInstrument();
                return (connectedHi != null && connectedHi.GainInfo.MiddleSupported);
            }
        }

        public bool GainAdjustmentAllowedCutoff
        {
            get
            {
                if (!hearingSystem.HearingSystemFullyConnected()) {
                    return false;
                }
                IHearingInstrument connectedHi = hearingSystem.GetConnectedHearingInstrument();
                return (connectedHi != null && connectedHi.GainInfo.CutoffFrequencySelectorSupported);
            }
        }

        public int CutoffFrequencySelector
        {
            get
            {
                return (int)GainInfo.CutoffFrequencySelector;
            }
            set
            {
                // The displayed GainInfo is changed first, then each connected instrument is
                // fetched, changed and written back. Writing back through the GainInfo setter is
                // what applies the change to that instrument.
                GainInfo.CutoffFrequencySelector = (GainInfo.CutoffFrequencySelectorType)value;
                foreach (var connectedHi in hearingSystem.GetConnectedHearingInstruments()) {
                    GainInfo ginfo = connectedHi.GainInfo;
                    ginfo.CutoffFrequencySelector = (GainInfo.CutoffFrequencySelectorType)value;
                    connectedHi.GainInfo = ginfo;
                }
            }
        }
        
        public bool GainAdjustmentAllowedCrossover
        {
            get
            {
                if (!hearingSystem.HearingSystemFullyConnected()) {
                    return false;
                }
                IHearingInstrument connectedHi = hearingSystem.GetConnectedHearingInstrument();
                return (connectedHi != null && connectedHi.GainInfo.CrossoverFrequencySelectorsSupported);
            }
        }

        public int CrossoverFrequencyLowSelector
        {
            get
            {
                return (int)GainInfo.CrossoverFrequencyLowSelector;
            }
            set
            {
                GainInfo.CrossoverFrequencyLowSelector = (GainInfo.CrossoverFrequencySelectorType)value;
                foreach (var connectedHi in hearingSystem.GetConnectedHearingInstruments()) {
                    GainInfo ginfo = connectedHi.GainInfo;
                    GainInfo.CrossoverFrequencySelectorType newSelector = (GainInfo.CrossoverFrequencySelectorType)value;
                    // A new low selector is accepted when either side is Auto or the new low is
                    // not above the current high, with enum values compared. For example, with
                    // high at 3, a low of 2 or 3 is stored and a low of 5 is refused.
                    if ((ginfo.CrossoverFrequencyHighSelector == GainInfo.CrossoverFrequencySelectorType.Auto || newSelector == GainInfo.CrossoverFrequencySelectorType.Auto) ||
                        newSelector <= ginfo.CrossoverFrequencyHighSelector) {
                        ginfo.CrossoverFrequencyLowSelector = newSelector;
                        connectedHi.GainInfo = ginfo;
                    } else {
// On a refused value nothing is written. Raising the change notice makes the bound control read
// back the stored selector and undo the user's choice. This repeats for each instrument that
// refuses the value.
Log.GE(this, "GainInfo cannot be modified");
                        RaisePropertyChanged(() => CrossoverFrequencyLowSelector);
                    }
                }
            }
        }

        public int CrossoverFrequencyHighSelector
        {
            get
            {
                return (int)GainInfo.CrossoverFrequencyHighSelector;
            }
            set
            {
                GainInfo.CrossoverFrequencyHighSelector = (GainInfo.CrossoverFrequencySelectorType)value;
                foreach (var connectedHi in hearingSystem.GetConnectedHearingInstruments()) {

                    GainInfo ginfo = connectedHi.GainInfo;
                    GainInfo.CrossoverFrequencySelectorType newSelector = (GainInfo.CrossoverFrequencySelectorType)value;
                    // Mirrors the low selector rule: the new high must not be below the current
                    // low unless either side is Auto.
                    if ((ginfo.CrossoverFrequencyLowSelector == GainInfo.CrossoverFrequencySelectorType.Auto || newSelector == GainInfo.CrossoverFrequencySelectorType.Auto) ||
                        newSelector >= ginfo.CrossoverFrequencyLowSelector) {
                        ginfo.CrossoverFrequencyHighSelector = newSelector;
                        connectedHi.GainInfo = ginfo;
                    } else {
Log.GE(this, "GainInfo cannot be modified");
                        RaisePropertyChanged(() => CrossoverFrequencyHighSelector);
                    }
                }
            }
        }

        public bool GainAdjustmentAllowedHandles
        {
            get
            {
                if (!hearingSystem.HearingSystemFullyConnected()) {
                    return false;
                }
                IHearingInstrument connectedHi = hearingSystem.GetConnectedHearingInstrument();
                return (connectedHi != null && connectedHi.GainInfo.GainHandlesSupported);
            }
        }

        public int SelectedGainHandleIndex
        {
            get { return selectedGainHandleIndex; }
            set
            {
                // A value outside the handle list is not stored. The change notice is still raised
                // so the bound control snaps back; with three handles, setting 3 or -1 keeps the
                // old index. A valid value also refreshes GainHandle, because the handle shown
                // depends on the index.
                if (GainInfo.GainHandles != null && value >= 0 && value < GainInfo.GainHandles.Count) {
                    selectedGainHandleIndex = value;
                    RaisePropertyChanged(() => SelectedGainHandleIndex);
                    RaisePropertyChanged(() => GainHandle);
                } else {
                    RaisePropertyChanged(() => SelectedGainHandleIndex);
                }
            }
        }

        public GainHandle GainHandle
        {
            get
            {
                // Without full connection, or without handle support, a default handle is
                // returned, so the view always gets a value.
                if (!hearingSystem.HearingSystemFullyConnected()) {
                    return GainHandle.Default();
                }

                IHearingInstrument connectedHi = hearingSystem.GetConnectedHearingInstrument();
                if (connectedHi != null && connectedHi.GainInfo.GainHandlesSupported) {
                    // The index was checked only when it was set, so it is checked again against
                    // the current handle list.
                    var gainHandles = connectedHi.GainInfo.GainHandles;
                    if (gainHandles != null && selectedGainHandleIndex < gainHandles.Count) {
                        return gainHandles[selectedGainHandleIndex];
                    }
                }

                return GainHandle.Default();
            }
        }

        #endregion

        #region Hearing Instrument Handling

        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            // hearingSystem has to be set before the instruments are read from it.
            // RaiseAllPropertiesChanged then makes the view read every value again from the new
            // system.
            hearingSystem = newHearingSystem;
            hiLeft = hearingSystem.Left;
            hiRight = hearingSystem.Right;
            hiLeft.PropertyChanged += HearingInstrumentPropertyChanged;
            hiRight.PropertyChanged += HearingInstrumentPropertyChanged;
            RaiseAllPropertiesChanged();
        }

        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            // Unsubscribes from the instruments of the given system. Without this, instruments of
            // a replaced system would keep raising changes on this view model.
            oldHearingSystem.Left.PropertyChanged -= HearingInstrumentPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= HearingInstrumentPropertyChanged;
        }

        public TestGainViewModel()
        {
            // The commands are created before attaching, so they already exist when
            // AttachToHearingSystem raises all properties.
            OnResetGainCommand = new MvxCommand(OnResetGain);
            OnBassSliderChangedCommand = new MvxCommand<float>(OnBassSliderChanged);
            OnMiddleSliderChangedCommand = new MvxCommand<float>(OnMiddleSliderChanged);
            OnTrebleSliderChangedCommand = new MvxCommand<float>(OnTrebleSliderChanged);
            OnGainHandleSoftSliderChangedCommand = new MvxCommand<float>(OnGainHandleSoftSliderChanged);
            OnGainHandleLoudSliderChangedCommand = new MvxCommand<float>(OnGainHandleLoudSliderChanged);

            hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
            hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
            AttachToHearingSystem(hearingModel.CurrentHearingSystem);
        }

        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            // The old system is detached before the new one is attached. Handlers then stay
            // registered only on the instruments of the current system.
            DetachFromHearingSystem(oldHearingSystem);
            AttachToHearingSystem(newHearingSystem);
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Subscriptions are removed only when the view is finishing. A view destroyed for
            // another reason keeps this view model subscribed.
            if (viewFinishing)
            {
                hearingModel.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;
                DetachFromHearingSystem(hearingSystem);
            }
            base.ViewDestroy(viewFinishing);
        }

        ~TestGainViewModel()
        {
            DetachFromHearingSystem(hearingSystem);
        }
        private void HearingInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IHearingInstrument hi = sender as IHearingInstrument;
            // Only these three instrument properties affect what is shown. Any of them refreshes
            // every dependent property, because connection state and support flags feed into
            // almost all of them.
            if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.State)
            || e.PropertyName == PropertyUtility.GetPropertyName(() => hi.GainInfo)
            || e.PropertyName == PropertyUtility.GetPropertyName(() => hi.ApplyingRemoteFineTuningPackage))
            {
                RaisePropertyChanged(() => ResetGainAllowed);
                RaisePropertyChanged(() => GainInfo);
                RaisePropertyChanged(() => GainAdjustmentAllowedBassTreble);
                RaisePropertyChanged(() => GainAdjustmentAllowedMiddle);
                RaisePropertyChanged(() => GainAdjustmentAllowedCutoff);
                RaisePropertyChanged(() => CutoffFrequencySelector);
                RaisePropertyChanged(() => GainAdjustmentAllowedCrossover);
                RaisePropertyChanged(() => CrossoverFrequencyLowSelector);
                RaisePropertyChanged(() => CrossoverFrequencyHighSelector);
                RaisePropertyChanged(() => GainAdjustmentAllowedHandles);
                RaisePropertyChanged(() => SelectedGainHandleIndex);
                RaisePropertyChanged(() => GainHandle);
            }
        }

        #endregion

        #region command Handlers

        /// <summary>
        /// Reset is done inside each instrument's own GainInfo and then written back. Each side
        /// returns to what its own GainInfo Reset gives, not to a shared value.
        /// </summary>
        private void OnResetGain()
        {
            foreach (var connectedHi in hearingSystem.GetConnectedHearingInstruments()) {
                var ginfo = connectedHi.GainInfo;
                ginfo.Reset();
                connectedHi.GainInfo = ginfo;
            }
        }

        private void OnBassSliderChanged(float value)
        {
            foreach (var connectedHi in hearingSystem.GetConnectedHearingInstruments()) {
                var ginfo = connectedHi.GainInfo;
                // Convert.ToInt32 rounds a float to the nearest integer, with halves going to the
                // even one. A slider value of 3.5 becomes 4, 2.5 becomes 2, and -0.4 becomes 0.
                ginfo.Bass = Convert.ToInt32(value);                    
                connectedHi.GainInfo = ginfo;
            }
        }

        private void OnMiddleSliderChanged(float value)
        {
            foreach (var connectedHi in hearingSystem.GetConnectedHearingInstruments()) {
                var ginfo = connectedHi.GainInfo;
                ginfo.Middle = Convert.ToInt32(value);
                connectedHi.GainInfo = ginfo;
            }
        }

        private void OnTrebleSliderChanged(float value)
        {
            foreach (var connectedHi in hearingSystem.GetConnectedHearingInstruments()) {
                var ginfo = connectedHi.GainInfo;
                ginfo.Treble = Convert.ToInt32(value);
                connectedHi.GainInfo = ginfo;
            }
        }

        private void OnGainHandleSoftSliderChanged(float value)
        {
            foreach (var connectedHi in hearingSystem.GetConnectedHearingInstruments()) {
                var ginfo = connectedHi.GainInfo;
                // An instrument without a handle at the selected index is skipped; that index was
                // checked only against the list of the displayed instrument.
                if (ginfo.GainHandles == null || selectedGainHandleIndex >= ginfo.GainHandles.Count) {
                    continue;
                }
                var gainHandle = ginfo.GainHandles[selectedGainHandleIndex];

                // The rounded value is narrowed to sbyte for the offset. The handle is then put
                // back into the list with SetGainHandle, and the list is stored on the instrument.
                gainHandle.SoftOffset = (sbyte)Convert.ToInt32(value);

                ginfo.SetGainHandle(selectedGainHandleIndex, gainHandle);
                connectedHi.GainInfo = ginfo;
            }
        }

        private void OnGainHandleLoudSliderChanged(float value)
        {
            foreach (var connectedHi in hearingSystem.GetConnectedHearingInstruments()) {
                var ginfo = connectedHi.GainInfo;
                // Applies the same skip rule as the soft offset handler, so an instrument with
                // fewer handles than the selected index is left unchanged.
                if (ginfo.GainHandles == null || selectedGainHandleIndex >= ginfo.GainHandles.Count) {
                    continue;
                }
                var gainHandle = ginfo.GainHandles[selectedGainHandleIndex];

                // Rounds the same way as the soft offset, for example 1.5 becomes 2 and -1.5
                // becomes -2, and narrows the result to sbyte.
                gainHandle.LoudOffset = (sbyte)Convert.ToInt32(value);

                ginfo.SetGainHandle(selectedGainHandleIndex, gainHandle);
                connectedHi.GainInfo = ginfo;
            }
        }

        #endregion

    }
}
