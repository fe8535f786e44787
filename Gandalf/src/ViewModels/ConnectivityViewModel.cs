/*
 * Builds the bindable state of a connectivity screen for a left and a right hearing instrument.
 * That state covers which aid, streamer, battery, charging and Bluetooth elements are visible,
 * which images and labels they show, and when low-battery dialogs or notifications appear. The
 * constructor wires the hearing model, Bluetooth, charging and receiver-in-ear managers,
 * subscribes to their events, and runs a first analysis. Bluetooth changes, receiver status
 * changes, hearing system switches, listed property changes on either aid, and ViewAppearing all
 * lead to AnalyzeConnectivity. AnalyzeConnectivity recomputes the whole screen in a fixed order
 * and then raises ConnectivityUpdated. The home disable state is pushed into MainViewModel when it
 * and its home model exist, and AttachEventHandlers and DetachEventHandlers pause and resume every
 * subscription, including those on the two aids.
 */
namespace Gandalf.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Gandalf.Managers.NotificationPermission;
    using Gandalf.ViewModels.Help;
    using Gandalf.ViewModels.Common;
    using Microsoft.Extensions.Logging;
    using MvvmCross;
    using MvvmCross.Commands;
    using MvvmCross.Navigation;
    using MvvmCross.ViewModels;
    using CyveZo.App.Common;
    using CyveZo.App.Common.Extensions;
    using CyveZo.App.Model;
    using CyveZo.App.Model.Accessories;
    using CyveZo.App.Model.Auracast;
    using CyveZo.App.Model.Auracast.DataModels;
    using CyveZo.App.Model.Auracast.Manager;
    using CyveZo.App.Tracking;
    using CyveZo.App.Tracking.Gandalf;
    using CyveZo.App.Tracking.Gandalf.Extensions;
    using CyveZo.App.Tracking.Gandalf.Events;

    using PelnoDor = Gandalf.PelnoDor;

    using BLEState = CyveZo.App.BLE.BLEState;
    using IBLEManager = CyveZo.App.BLE.IBLEManager;

    using Gandalf.Managers;
    using Gandalf.ReceiverInEar;
    using Gandalf.Classes;

    /// <summary>
    /// As an MvxViewModel, it gets SetProperty and RaisePropertyChanged from the MvvmCross base.
    /// SetProperty raises a notification only when the value actually changes. Many hand-written
    /// setters below instead raise on every assignment, even when the value is unchanged.
    /// </summary>
    public class ConnectivityViewModel : MvxViewModel
    {
        /// <summary>
        /// These are streamer tile image names chosen by GetStreamerImage. PhoneIconImage is used
        /// only for the phone program index, and AuracastIconImage only for a mixed-in streamer on
        /// slot index 6.
        /// </summary>
        private const string BTBImage = "con_phoneclip_m";
        private const string DAIImage = "con_dai_m";
        private const string CoilImage = "con_coil_m";
        private const string MiniMicImage = "con_minimic_m";
        private const string StreamerImage = "con_streamer_m";
        private const string PhoneIconImage = "con_phone_m";
        private const string AuracastIconImage = "auracast_white";

        /// <summary>
        /// These are aid icon names for each side. The evaluate-icon methods pick the normal or
        /// charging image, and switch to the receiver variants when the fitting is BiCROS and that
        /// side is the transmitter. HiTransducerErrorImage is used only for the two receiver error
        /// icons built in the constructor.
        /// </summary>
        private const string RightHiNormalImage = "con_hearingaid_right_m";
        private const string RightHiChargingImage = "con_battery_charge_right_m";
        private const string LeftHiNormalImage = "con_hearingaid_left_m";
        private const string LeftHiChargingImage = "con_battery_charge_left_m";
        private const string LeftHiTransmitterImage = "con_receiver_left";
        private const string RightHiTransmitterImage = "con_receiver_right";
        private const string LeftHiTransmitterChargingImage = "con_receiver_left_charging";
        private const string RightHiTransmitterChargingImage = "con_receiver_right_charging";
        private const string HiTransducerErrorImage = "con_alert_m";

        /// <summary>
        /// This identifier is passed with the battery-low notification created in
        /// CreateBatteryLowMelodyPlayedNotification.
        /// </summary>
        public const string BatteryLowMelodyPlayedIdentifer = "GNBatteryLowMelodyPlayed";
        private IBLEManager blueToothManager;

        /// <summary>
        /// Assigned once in the constructor. AnalyzeConnectivity reads its State, and
        /// OnBLEStateChanged is attached to its OnStateChanged event there and in
        /// AttachEventHandlers.
        /// </summary>
        protected IBLEManager BleManager
        {
            get { return blueToothManager; }
            private set { this.blueToothManager = value; }
        }

        private bool _isDisposed = false;
        /// <summary>
        /// Source of CurrentRieStatus, which EvaluateReceiverDetectionState reads. Its
        /// RieStatusChanged event is subscribed in the constructor and again in
        /// AttachEventHandlers.
        /// </summary>
        private readonly IReceiverInEarManager _receiverInEarManager;
        /// <summary>
        /// Resolved through the IoC container in the constructor rather than injected. The two
        /// receiver dialog commands hand it a fixed side.
        /// </summary>
        private readonly RieErrorHandler _rieErrorHandler;

        /// <summary>
        /// Supplies the per-side charging flags and battery levels read on every pass. It also
        /// supplies the global home disable state that SetHomeDisableState checks first.
        /// </summary>
        protected IChargingManager ChargingManager { get; private set; }

        /// <summary>
        /// Read only by GetStreamerLabel for the name of the active Auracast stream. The
        /// constructor throws ArgumentNullException when it is null.
        /// </summary>
        private IAuracastManager AuracastManager { get; }

        /// <summary>
        /// Receives the ConnectedNotCharging user profile value from TrackingConnectionState.
        /// </summary>
        private readonly ITracker _tracker;

        /// <summary>
        /// OnBLEStateChanged sets this, and AnalyzeConnectivity then recomputes it. That
        /// recomputation forces it true unless the hearing model reports running on a real device.
        /// </summary>
        public bool BlueToothEnabled { get; private set; }

        /// <summary>
        /// Computed from the paired aids on every read. No setter in this class raises a
        /// notification for it.
        /// </summary>
        public bool SystemChargingState
        {
            get
            {
                return GetSystemChargingState();
            }
        }

        public bool NormalUIActive
        {
            get
            {
                // The normal layout is hidden while either the no-aids placeholder or the
                // Bluetooth prompt is shown.
                return !NoHearingAidsPairedImageVisible && !BlueToothElementsVisible;
            }
        }

        /// <summary>
        /// Computed on every read, and nothing in this class raises a change notification for it.
        /// IsThereSomethingWrong reads flags from the last AnalyzeConnectivity pass, so the result
        /// is only current after such a pass.
        /// </summary>
        public bool ShowCharging
        {
            // Charging is shown only on rechargeable systems with a charging side and no reported
            // problem.
            get { return ChargingManager.BatteryChargingSupported && (LeftSideIsCharging || RightSideIsCharging) && !IsThereSomethingWrong(); }
        }

        /// <summary>
        /// Set true only in the single-tile branch of AnalyzeConnectivity. That happens when a side
        /// should feed the tile, its device is not connected and no streamer is mixed in. Together
        /// with the right-side flag it forms CenterStreamerIssue.
        /// </summary>
        private bool leftSingleStreamerConnectionIssue;
        public bool LeftSingleStreamerConnectionIssue
        {
            get { return leftSingleStreamerConnectionIssue; }
            set
            {
                SetProperty(ref leftSingleStreamerConnectionIssue, value);
            }
        }

        private bool rightSingleStreamerConnectionIssue;
        public bool RightSingleStreamerConnectionIssue
        {
            get { return rightSingleStreamerConnectionIssue; }
            set
            {
                SetProperty(ref rightSingleStreamerConnectionIssue, value);
            }
        }

        /// <summary>
        /// RightHIImage and LeftHIImage are replaced by a new IconViewModel on every
        /// AnalyzeConnectivity pass, built by the matching evaluate-icon method.
        /// </summary>
        private IconViewModel rightHIImage;
        public IconViewModel RightHIImage
        {
            get { return rightHIImage; }
            private set
            {
                SetProperty(ref rightHIImage, value);
            }
        }

        private IconViewModel leftHIImage;
        public IconViewModel LeftHIImage
        {
            get { return leftHIImage; }
            private set
            {
                SetProperty(ref leftHIImage, value);
            }
        }

        /// <summary>
        /// The receiver error icons are created once in the constructor with the alert image and an
        /// empty colour. Nothing else in this class reassigns them; only their visibility flags
        /// change.
        /// </summary>
        private IconViewModel rightRieImage;
        public IconViewModel RightRieImage
        {
            get { return rightRieImage; }
            private set
            {
                SetProperty(ref rightRieImage, value);
            }
        }

        private IconViewModel leftRieImage;
        public IconViewModel LeftRieImage
        {
            get { return leftRieImage; }
            private set
            {
                SetProperty(ref leftRieImage, value);
            }
        }
        
        /// <summary>
        /// Image name of the single centre tile. ResetIssues clears it to empty, and it is filled
        /// from GetStreamerImage only on a pass that shows exactly one streamer tile.
        /// </summary>
        private string _centerStreamerImage;
        public string CenterStreamerImage
        {
            get { return _centerStreamerImage; }
            set
            {
                SetProperty(ref _centerStreamerImage, value);
            }
        }

        /// <summary>
        /// Starts as an empty IconViewModel. Each single-tile pass replaces it with
        /// CenterStreamerImage tinted in the light theme's success colour.
        /// </summary>
        private IconViewModel _centerStreamerImageViewModel;
        public IconViewModel CenterStreamerImageViewModel
        {
            get
            {
                return _centerStreamerImageViewModel;
            }
            set
            {
                SetProperty(ref _centerStreamerImageViewModel, value);
            }
        }

        /// <summary>
        /// Label of the centre tile. ResetIssues empties it, and GetStreamerLabel fills it for the
        /// aid chosen as the single source.
        /// </summary>
        private string _centerStreamerLabel;
        public string CenterStreamerLabel
        {
            get { return _centerStreamerLabel; }
            set
            {
                SetProperty(ref _centerStreamerLabel, value);
            }
        }

        /// <summary>
        /// True when either side has a single-streamer issue in the single-tile branch. It is reset
        /// to false at the start of every pass.
        /// </summary>
        private bool _centerStreamerIssue;
        public bool CenterStreamerIssue
        {
            get { return _centerStreamerIssue; }
            set
            {
                SetProperty(ref _centerStreamerIssue, value);
            }
        }

        /// <summary>
        /// Set by ProcessCentralStreamerBatteryIndicator from the source's HasBattery value. It is
        /// forced false when no streamer tile is shown. ResetIssues does not clear it, so it can
        /// carry over from an earlier single-tile pass.
        /// </summary>
        private bool _centerStreamerHasBattery;
        public bool CenterStreamerHasBattery
        {
            get { return _centerStreamerHasBattery; }
            set
            {
                SetProperty(ref _centerStreamerHasBattery, value);
            }
        }

        /// <summary>
        /// Created once in the constructor at BatteryLevel.Full.
        /// ProcessCentralStreamerBatteryIndicator then updates its level and connected state in
        /// place.
        /// </summary>
        private AnimatedChargingViewModel _centerStreamerBatteryLevel;
        public AnimatedChargingViewModel CenterStreamerBatteryLevel 
        {
            get { return _centerStreamerBatteryLevel; }
            set 
            {
                // Set once: later assignments are ignored, so the instance bound by the view stays
                // the same and is updated in place.
                if (_centerStreamerBatteryLevel == null)
                {
                    _centerStreamerBatteryLevel = value;
                    RaisePropertyChanged(nameof(CenterStreamerBatteryLevel));
                }
            }
        }

        /// <summary>
        /// The two-tile labels are filled from GetStreamerLabel only when NumberOfStreamers is 2
        /// and the normal UI is active. ResetIssues empties both labels on every pass.
        /// </summary>
        private string _leftStreamerLabel;
        public string LeftStreamerLabel
        {
            get { return _leftStreamerLabel; }
            set
            {
                SetProperty(ref _leftStreamerLabel, value);
            }
        }

        private string _rightStreamerLabel;
        public string RightStreamerLabel
        {
            get { return _rightStreamerLabel; }
            set
            {
                SetProperty(ref _rightStreamerLabel, value);
            }
        }

        /// <summary>
        /// The two-tile images are not cleared by ResetIssues. They keep the last values computed
        /// on a two-tile pass until the next such pass.
        /// </summary>
        private string _leftStreamerImage;
        public string LeftStreamerImage
        {
            get { return _leftStreamerImage; }
            set
            {
                SetProperty(ref _leftStreamerImage, value);
            }
        }

        private string _rightStreamerImage;
        public string RightStreamerImage
        {
            get { return _rightStreamerImage; }
            set
            {
                SetProperty(ref _rightStreamerImage, value);
            }
        }

        /// <summary>
        /// Set true in the first two-tile branch, and in the mix-in two-tile branch, when a side
        /// should stream or sit in a legal auto program but its device is not connected.
        /// </summary>
        private bool _leftDoubleStreamerConnectionIssue;
        public bool LeftDoubleStreamerConnectionIssue
        {
            get { return _leftDoubleStreamerConnectionIssue; }
            set
            {
                SetProperty(ref _leftDoubleStreamerConnectionIssue, value);
            }
        }

        private bool rightDoubleStreamerConnectionIssue;
        public bool RightDoubleStreamerConnectionIssue
        {
            get { return rightDoubleStreamerConnectionIssue; }
            set
            {
                SetProperty(ref rightDoubleStreamerConnectionIssue, value);
            }
        }

        /// <summary>
        /// These plain auto-properties raise no notifications. AnalyzeConnectivity sets them, and
        /// the device dialog, IsThereSomethingWrong and SetHomeDisableState read them.
        /// </summary>
        public bool LeftStreamerConnectionIssue { get; private set; }
        public bool RightStreamerConnectionIssue { get; private set; }

        /// <summary>
        /// These hold the result of CheckConnectivityForHi for each side. They are true only while
        /// that aid is NotConnected or Connecting, and stay false when no aids are paired.
        /// </summary>
        public bool LeftConnectionIssue { get; private set; }
        public bool RightConnectionIssue { get; private set; }

        /// <summary>
        /// Either flag turns on the no-aids image and label. NoPairedHearingAids is set when the
        /// hearing system reports no paired instruments.
        /// </summary>
        public bool UnsupportedButConnectedHearingAids { get; private set; }
        public bool NoPairedHearingAids { get; private set; }

        /// <summary>
        /// Reset to NotUsed on every pass by ResetIssues.
        /// </summary>
        public WatchConnectivity WatchConnectionState { get; private set; }

        /// <summary>
        /// Holds 0, 1 or 2 streamer tiles as decided in the streamer block of AnalyzeConnectivity.
        /// The layout block after it reads this value to choose between two tiles, one centre tile
        /// or none.
        /// </summary>
        private int numberOfStreamers;
        public int NumberOfStreamers
        {
            get { return numberOfStreamers; }
            private set
            {
                SetProperty(ref numberOfStreamers, value);
            }
        }

        /// <summary>
        /// This and the visibility setters below raise a notification on every assignment,
        /// including unchanged values. AnalyzeConnectivity assigns most of them on every pass, so
        /// each pass re-notifies the view.
        /// </summary>
        private bool leftSideChargingVisible;
        public bool LeftSideChargingVisible
        {
            get { return leftSideChargingVisible; }
            set
            {
                leftSideChargingVisible = value;
                RaisePropertyChanged(nameof(LeftSideChargingVisible));
            }
        }

        private bool rightSideChargingVisible;
        public bool RightSideChargingVisible
        {
            get { return rightSideChargingVisible; }
            set
            {
                rightSideChargingVisible = value;
                RaisePropertyChanged(nameof(RightSideChargingVisible));
            }
        }

        private bool leftSideLabelVisible;
        public bool LeftSideLabelVisible
        {
            get { return leftSideLabelVisible; }
            set
            {
                leftSideLabelVisible = value;
                RaisePropertyChanged(nameof(LeftSideLabelVisible));
            }
        }

        private bool rightSideLabelVisible;
        public bool RightSideLabelVisible
        {
            get { return rightSideLabelVisible; }
            set
            {
                rightSideLabelVisible = value;
                RaisePropertyChanged(nameof(RightSideLabelVisible));
            }
        }

        /// <summary>
        /// True only for a paired side while the normal UI is active. It gates the charging view
        /// and the label for that side.
        /// </summary>
        private bool leftSideVisible;
        public bool LeftSideVisible
        {
            get { return leftSideVisible; }
            set
            {
                leftSideVisible = value;
                RaisePropertyChanged(nameof(LeftSideVisible));
            }
        }

        private bool rightSideVisible;
        public bool RightSideVisible
        {
            get { return rightSideVisible; }
            set
            {
                rightSideVisible = value;
                RaisePropertyChanged(nameof(RightSideVisible));
            }
        }

        /// <summary>
        /// Shows the pulse on an aid icon. It is set true only when that side has a connection
        /// issue, is paired, and the normal UI is active.
        /// </summary>
        private bool leftHIConnectionPulseVisible;
        public bool LeftHIConnectionPulseVisible
        {
            get { return leftHIConnectionPulseVisible; }
            set
            {
                leftHIConnectionPulseVisible = value;
                RaisePropertyChanged(nameof(LeftHIConnectionPulseVisible));
            }
        }

        private bool rightHIConnectionPulseVisible;
        public bool RightHIConnectionPulseVisible
        {
            get { return rightHIConnectionPulseVisible; }
            set
            {
                rightHIConnectionPulseVisible = value;
                RaisePropertyChanged(nameof(RightHIConnectionPulseVisible));
            }
        }

        /// <summary>
        /// Shows the low-battery tint for a non-rechargeable aid. It is assigned only when the side
        /// is paired, the normal UI is active and there is no connection issue. Otherwise it keeps
        /// its previous value.
        /// </summary>
        private bool leftBatteryImageVisible;
        public bool LeftBatteryImageVisible
        {
            get { return leftBatteryImageVisible; }
            set
            {
                leftBatteryImageVisible = value;
                RaisePropertyChanged(nameof(LeftBatteryImageVisible));
            }
        }

        /// <summary>
        /// Set only by EvaluateReceiverDetectionState from the receiver-in-ear status. The battery
        /// tint rule, the icon error state and IsThereSomethingWrong all read it.
        /// </summary>
        private bool leftReceiverDetectionErrorVisible;
        public bool LeftReceiverDetectionErrorVisible
        {
            get { return leftReceiverDetectionErrorVisible; }
            set
            {
                SetProperty(ref leftReceiverDetectionErrorVisible, value);
            }
        }

        private bool rightBatteryImageVisible;
        public bool RightBatteryImageVisible
        {
            get { return rightBatteryImageVisible; }
            set
            {
                rightBatteryImageVisible = value;
                RaisePropertyChanged(nameof(RightBatteryImageVisible));
            }
        }

        private bool rightReceiverDetectionErrorVisible;
        public bool RightReceiverDetectionErrorVisible
        {
            get { return rightReceiverDetectionErrorVisible; }
            set
            {
                SetProperty(ref rightReceiverDetectionErrorVisible, value);
            }
        }

        /// <summary>
        /// These are the two side tiles of the two-streamer layout. The mix-in overrides at the end
        /// of AnalyzeConnectivity can clear them again after the layout block.
        /// </summary>
        private bool leftStreamerItemsVisible;
        public bool LeftStreamerItemsVisible
        {
            get { return leftStreamerItemsVisible; }
            set
            {
                leftStreamerItemsVisible = value;
                RaisePropertyChanged(nameof(LeftStreamerItemsVisible));
            }
        }

        private bool rightStreamerItemsVisible;
        public bool RightStreamerItemsVisible
        {
            get { return rightStreamerItemsVisible; }
            set
            {
                rightStreamerItemsVisible = value;
                RaisePropertyChanged(nameof(RightStreamerItemsVisible));
            }
        }

        /// <summary>
        /// This is the single centre tile. Both streamer connection images require it, so they are
        /// hidden whenever it is off.
        /// </summary>
        private bool oneStreamerItemsVisible;
        public bool OneStreamerItemsVisible
        {
            get { return oneStreamerItemsVisible; }
            set
            {
                oneStreamerItemsVisible = value;
                RaisePropertyChanged(nameof(OneStreamerItemsVisible));
            }
        }

        /// <summary>
        /// The connection images are derived at the very end of AnalyzeConnectivity, after all tile
        /// overrides.
        /// </summary>
        private bool rightStreamerConnectionImageVisible;
        public bool RightStreamerConnectionImageVisible
        {
            get { return rightStreamerConnectionImageVisible; }
            set
            {
                rightStreamerConnectionImageVisible = value;
                RaisePropertyChanged(nameof(RightStreamerConnectionImageVisible));
            }
        }

        private bool leftStreamerConnectionImageVisible;
        public bool LeftStreamerConnectionImageVisible
        {
            get { return leftStreamerConnectionImageVisible; }
            set
            {
                leftStreamerConnectionImageVisible = value;
                RaisePropertyChanged(nameof(LeftStreamerConnectionImageVisible));
            }
        }

        /// <summary>
        /// Cleared by ResetIssues, set in the streamer branches, and possibly cleared again by the
        /// mix-in overrides. Its final value is the one left after all three steps.
        /// </summary>
        private bool leftStreamerConnectionPulseVisible;
        public bool LeftStreamerConnectionPulseVisible
        {
            get
            {
                return leftStreamerConnectionPulseVisible;
            }
            set
            {
                leftStreamerConnectionPulseVisible = value;
                RaisePropertyChanged(nameof(LeftStreamerConnectionPulseVisible));
            }
        }

        private bool rightStreamerConnectionPulseVisible;
        public bool RightStreamerConnectionPulseVisible
        {
            get { return rightStreamerConnectionPulseVisible; }
            set
            {
                rightStreamerConnectionPulseVisible = value;
                RaisePropertyChanged(nameof(RightStreamerConnectionPulseVisible));
            }
        }

        private bool noHearingAidsPairedImageVisible;
        public bool NoHearingAidsPairedImageVisible
        {
            get { return noHearingAidsPairedImageVisible; }
            set
            {
                noHearingAidsPairedImageVisible = value;
                RaisePropertyChanged(nameof(NoHearingAidsPairedImageVisible));
                // NormalUIActive is derived from this flag, so it is re-raised with it.
                RaisePropertyChanged(() => NormalUIActive);
            }
        }

        private bool noHearingAidsPairedLabelVisible;
        public bool NoHearingAidsPairedLabelVisible
        {
            get { return noHearingAidsPairedLabelVisible; }
            set
            {
                noHearingAidsPairedLabelVisible = value;
                RaisePropertyChanged(nameof(NoHearingAidsPairedLabelVisible));
                RaisePropertyChanged(() => NormalUIActive);
            }
        }

        private bool blueToothElementsVisible;
        public bool BlueToothElementsVisible
        {
            get { return blueToothElementsVisible; }
            set
            {
                blueToothElementsVisible = value;
                RaisePropertyChanged(nameof(BlueToothElementsVisible));
                RaisePropertyChanged(() => NormalUIActive);
            }
        }

        /// <summary>
        /// Copied from ChargingManager on each pass, and it notifies only on change. ShowCharging,
        /// icon selection, the low-battery dialogs and the animated charging models read it.
        /// </summary>
        private bool leftSideIsCharging;
        public bool LeftSideIsCharging
        {
            get { return leftSideIsCharging; }
            private set
            {
                if (leftSideIsCharging != value)
                {
                    leftSideIsCharging = value;
                    RaisePropertyChanged(() => LeftSideIsCharging);
                }
            }
        }

        private bool rightSideIsCharging;
        public bool RightSideIsCharging
        {
            get { return rightSideIsCharging; }
            private set
            {
                if (rightSideIsCharging != value)
                {
                    rightSideIsCharging = value;
                    RaisePropertyChanged(() => RightSideIsCharging);
                }
            }
        }

        /// <summary>
        /// Read from the current hearing system on every call. It is true only when both
        /// instruments report BicrosSupported, and together with the per-side transmitter flag it
        /// selects the receiver icons.
        /// </summary>
        private bool _isCrosBiCrosFitting = false;
        public bool IsCrosBiCrosFitting
        {
            get
            {
                return hearingModel.CurrentHearingSystem.IsFeatureSupportedByBothInstruments(SupportedFeatures.BicrosSupported);
            }
            set
            {
                SetProperty(ref _isCrosBiCrosFitting, value);
            }
        }
        /// <summary>
        /// Reads HiLeft's supported features on every call, so it follows a hearing system switch
        /// without any refresh.
        /// </summary>
        private bool _isBiCrosTransmitterLeft = false;
        public bool IsBiCrosTransmitterLeft
        {
            get
            {
                return HiLeft.SupportedHIFeatures.Contains(SupportedFeatures.BicrosTxSupported);
            }
            set
            {
                SetProperty(ref _isBiCrosTransmitterLeft, value);
            }
        }
        private bool _isBiCrosTransmitterRight = false;
        public bool IsBiCrosTransmitterRight
        {
            get
            {
                return HiRight.SupportedHIFeatures.Contains(SupportedFeatures.BicrosTxSupported);
            }
            set
            {
                SetProperty(ref _isBiCrosTransmitterRight, value);
            }
        }

        /// <summary>
        /// Refreshed from ChargingManager on every pass. The previous value is held briefly in
        /// AnalyzeConnectivity to detect a drop into Empty.
        /// </summary>
        public BatteryLevel LeftBatteryLevel { get; private set; }
        public BatteryLevel RightBatteryLevel { get; private set; }

        /// <summary>
        /// True when a connected side has an available streaming program selected, or when a
        /// streamer is mixed in on that side. Recomputed on each pass that has paired aids.
        /// </summary>
        public bool LeftSideConnectedAndStreamerPaired { get; private set; }
        public bool RightSideConnectedAndStreamerPaired { get; private set; }

        /// <summary>
        /// True when a connected side is in one of the three legal auto program cases. It counts
        /// toward the streamer tiles and the device icon rule.
        /// </summary>
        public bool LeftSideConnectedAndInLegalAutoprogram { get; private set; }
        public bool RightSideConnectedAndInLegalAutoprogram { get; private set; }

        /// <summary>
        /// These six per-side mix-in flags are reset by ResetIssues and recomputed only when paired
        /// aids exist. The streamer count, label, image, tile overrides and connection images all
        /// read them.
        /// </summary>
        public bool DookuSpecialBtbCaseLeft { get; private set; }
        public bool DookuSpecialBtbCaseRight { get; private set; }
        public bool DookuMixInCaseIphoneLeft { get; private set; }
        public bool DookuMixInCaseIphoneRight { get; private set; }
        public bool DookuMixInCaseInCallLeft { get; private set; }
        public bool DookuMixInCaseInCallRight { get; private set; }

        /// <summary>
        /// These are dark theme colours for the aid icons. TextFontColor is the normal tint,
        /// DeviceFailureTintColor marks errors and DeviceSuccessTintColor marks charging.
        /// </summary>
        public PelnoDor TextFontColor => SharedThemeManager.DarkTheme.Background3;
        public PelnoDor DeviceFailureTintColor => SharedThemeManager.DarkTheme.Alert;
        public PelnoDor DeviceSuccessTintColor => SharedThemeManager.DarkTheme.Success;
        public PelnoDor ShowMeHowTitleNormalColor => SharedThemeManager.DarkTheme.Element;
        public PelnoDor ShowMeHowTitleHighlightColor => PelnoDor.WhiteColor;
        /// <summary>
        /// This and the label model below are built once in the constructor with the Bluetooth
        /// error header and body texts. Their setters notify on every assignment.
        /// </summary>
        private LabelViewModel turnOnBluetoothHeaderLabelModel;
        public LabelViewModel TurnOnBluetoothHeaderLabelModel
        {
            get
            {
                return this.turnOnBluetoothHeaderLabelModel;
            }
            set
            {
                this.turnOnBluetoothHeaderLabelModel = value;
                this.RaisePropertyChanged(nameof(TurnOnBluetoothHeaderLabelModel));
            }
        }

        private LabelViewModel turnOnBluetoothLabelModel;
        public LabelViewModel TurnOnBluetoothLabelModel
        {
            get
            {
                return this.turnOnBluetoothLabelModel;
            }
            set
            {
                this.turnOnBluetoothLabelModel = value;
                this.RaisePropertyChanged(nameof(TurnOnBluetoothLabelModel));
            }
        }

        /// <summary>
        /// Set to a fixed icon name in the constructor. The setter notifies only when the name
        /// changes.
        /// </summary>
        private string blueToothImageName;
        public string BlueToothImageName
        {
            get
            {
                return this.blueToothImageName;
            }
            set
            {
                if (this.blueToothImageName != value)
                {
                    this.blueToothImageName = value;
                    this.RaisePropertyChanged(nameof(BlueToothImageName));
                }
            }
        }

        /// <summary>
        /// Initialised in the constructor from the show-how-to-enable button text. It notifies only
        /// on change.
        /// </summary>
        private string showMeHowTitle;
        public string ShowMeHowTitle
        {
            get
            {
                return this.showMeHowTitle;
            }
            set
            {
                if (this.showMeHowTitle != value)
                {
                    this.showMeHowTitle = value;
                    this.RaisePropertyChanged(nameof(ShowMeHowTitle));
                }
            }
        }
        public FontStyle ShowMeHowFontStyle => SharedThemeManager.DarkTheme.FontStyles.Button1;

        /// <summary>
        /// The value changes whenever the hearing model's DemoMode changes. This class raises
        /// DemoModeUpdated only after a hearing system switch.
        /// </summary>
        public bool IsInDemoMode
        {
            get
            {
                // No hearing model is treated as demo mode.
                return this.hearingModel == null ? true : this.hearingModel.DemoMode;
            }
        }

        /// <summary>
        /// These font styles are used by ShowMeHowDialog for the help group header, item title and
        /// item body.
        /// </summary>
        private FontStyle HeaderFonstyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft;
        private FontStyle TitleFonstyle = SharedThemeManager.LightTheme.FontStyles.Title;
        private FontStyle BodyFonstyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonInactive;

        private AnimatedChargingViewModel _leftHIAnimatedCharging;
        public AnimatedChargingViewModel LeftHIAnimatedCharging
        {
            get { return _leftHIAnimatedCharging; }
            set
            {
                // Set once in the constructor. AnalyzeConnectivity updates this instance rather
                // than replacing it.
                if (_leftHIAnimatedCharging == null)
                {
                    _leftHIAnimatedCharging = value;
                    RaisePropertyChanged(nameof(LeftHIAnimatedCharging));
                }
            }
        }

        private AnimatedChargingViewModel _rightHIAnimatedCharging;
        public AnimatedChargingViewModel RightHIAnimatedCharging
        {
            get { return _rightHIAnimatedCharging; }
            set
            {
                if (_rightHIAnimatedCharging == null)
                {
                    _rightHIAnimatedCharging = value;
                    RaisePropertyChanged(nameof(RightHIAnimatedCharging));
                }
            }
        }

        private AnimatedAlertViewModel _leftHIConnectionPulse;
        public AnimatedAlertViewModel LeftHIConnectionPulse
        {
            get { return _leftHIConnectionPulse; }
            set
            {
                // Set-once, like the other animation models, so the view keeps its bound instance.
                if (_leftHIConnectionPulse != null)
                    return;

                _leftHIConnectionPulse = value;
                RaisePropertyChanged(nameof(LeftHIConnectionPulse));
            }
        }

        private AnimatedAlertViewModel _rightHIConnectionPulse;
        public AnimatedAlertViewModel RightHIConnectionPulse
        {
            get { return _rightHIConnectionPulse; }
            set
            {
                if (_rightHIConnectionPulse == null)
                {
                    _rightHIConnectionPulse = value;
                    RaisePropertyChanged(nameof(RightHIConnectionPulse));
                }
            }
        }

        private AnimatedAlertViewModel _leftStreamerConnectionPulse;
        public AnimatedAlertViewModel LeftStreamerConnectionPulse
        {
            get { return _leftStreamerConnectionPulse; }
            set
            {
                if (_leftStreamerConnectionPulse == null)
                {
                    _leftStreamerConnectionPulse = value;
                    RaisePropertyChanged(nameof(LeftStreamerConnectionPulse));
                }
            }
        }

        private AnimatedAlertViewModel _rightStreamerConnectionPulse;
        public AnimatedAlertViewModel RightStreamerConnectionPulse
        {
            get { return _rightStreamerConnectionPulse; }
            set
            {
                if (_rightStreamerConnectionPulse == null)
                {
                    _rightStreamerConnectionPulse = value;
                    RaisePropertyChanged(nameof(RightStreamerConnectionPulse));
                }
            }
        }

        /// <summary>
        /// Created once in the constructor. Nothing else in this class changes it.
        /// </summary>
        private AnimatedAlertViewModel _watchConnectionPulse;
        public AnimatedAlertViewModel WatchConnectionPulse
        {
            get { return _watchConnectionPulse; }
            set
            {
                if (_watchConnectionPulse == null)
                {
                    _watchConnectionPulse = value;
                    RaisePropertyChanged(nameof(WatchConnectionPulse));
                }
            }
        }

        /// <summary>
        /// Built in the constructor by the header factory, using the status tab title and the dark
        /// style.
        /// </summary>
        public HeaderViewModel HeaderViewModel { get; set; }

        /// <summary>
        /// Assigned once in the constructor and never null afterwards. It provides
        /// CurrentHearingSystem, DemoMode and RunningInDevice.
        /// </summary>
        private IHearingModel hearingModel;
        /// <summary>
        /// The current hearing system, set only by AttachToHearingSystem. HiLeft and HiRight always
        /// mirror its Left and Right instruments.
        /// </summary>
        internal IHearingSystem hearingSystem;
        public IHearingInstrument HiLeft;
        public IHearingInstrument HiRight;
        /// <summary>
        /// Built once in the constructor. Only the learn-more button is passed to the
        /// non-rechargeable low-battery dialog.
        /// </summary>
        public DialogButtonViewModel BatteryDialogLearnMoreButton;
        public DialogButtonViewModel BatteryDialogCancelButton;

        /// <summary>
        /// Has no value until an owner sets MainViewModel. EvaluateHomeDisableState and
        /// UpdateChargingStatus do nothing while it is null.
        /// </summary>
        private MainViewModel mainViewModel;
        private readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// The setter starts OnMainViewModelSet and returns at once. Setting it again starts
        /// another delayed home evaluation.
        /// </summary>
        public MainViewModel MainViewModel
        {
            get
            {
                return mainViewModel;
            }
            set
            {
                mainViewModel = value;
                OnMainViewModelSet();
            }
        }

        /// <summary>
        /// Runs after a fixed 3000 ms delay, giving MainViewModel time to build its home model.
        /// Exceptions are not observed because this is async void.
        /// </summary>
        private async void OnMainViewModelSet()
        {
            await Task.Delay(3000);
            EvaluateHomeDisableState();
        }

        /// <summary>
        /// Holds the last value sent to the tracker, so a change is detected by comparing against
        /// it.
        /// </summary>
        public bool ConnectedNotCharging { get; private set; }

        /// <summary>
        /// ConnectivityUpdated is raised once at the end of every AnalyzeConnectivity pass.
        /// DemoModeUpdated is raised after a hearing system switch.
        /// </summary>
        public event EventHandler ConnectivityUpdated;
        public event EventHandler DemoModeUpdated;

        /// <summary>
        /// Not cleared by ResetIssues, so these persist across passes. The low-battery dialogs set
        /// them, and ShowBatteriesLevelDialog clears one only when that side's level climbs back.
        /// </summary>
        public bool LeftLowBatteryDialogSeen { get; private set; }
        public bool RightLowBatteryDialogSeen { get; private set; }

        /// <summary>
        /// These are settable so the owner can replace them, but the constructor assigns both.
        /// </summary>
        public IMvxCommand ShowDeviceDialogCommand { get; set; }
        public IMvxCommand ShowHiDialogCommand { get; set; }

        /// <summary>
        /// The battery commands and the rechargeable commands call the same
        /// ShowBatteriesLevelDialog. It picks the rechargeable or non-rechargeable dialog from the
        /// aid.
        /// </summary>
        public IMvxCommand ShowLeftBatteryDialogCommand { get; set; }
        public IMvxCommand ShowRightBatteryDialogCommand { get; set; }
        public IMvxCommand ShowMeHowCommand { get; private set; }

        public IMvxCommand ShowLeftRechargeableBatteryDialogCommand { get; private set; }
        public IMvxCommand ShowRightRechargeableBatteryDialogCommand { get; private set; }

        public IMvxCommand ShowLeftRieDialogCommand { get; private set; }
        public IMvxCommand ShowRightRieDialogCommand { get; private set; }

        /// <summary>
        /// Raise is an extension on the event, called with this instance and empty arguments.
        /// </summary>
        public void OnConnectivityUpdated()
        {
            ConnectivityUpdated.Raise(this, EventArgs.Empty);
        }

        public void OnConnectivityCharging()
        {
            ConnectivityUpdated.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called at the end of OnCurrentHearingSystemChanged, after the new system has been
        /// analysed.
        /// </summary>
        public void OnDemoModeUpdated()
        {
            DemoModeUpdated.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// The hearing model, Bluetooth manager and charging manager are not null-checked. A null
        /// one fails at its first member access below. rieManager and auracastManager throw
        /// ArgumentNullException instead.
        /// </summary>
        public ConnectivityViewModel(
            IHearingModel model, 
            IBLEManager bleManager, 
            IChargingManager chargingManager,
            IReceiverInEarManager rieManager,
            ITracker tracker,
            IMvxNavigationService navigationService,
            IAuracastManager auracastManager
            )
        {
            _navigationService = navigationService;

            // The receiver manager is required and is subscribed right away. The constructor also
            // evaluates it after the other state is set.
            _receiverInEarManager = rieManager ?? throw new ArgumentNullException(nameof(rieManager));
            _receiverInEarManager.RieStatusChanged += EvaluateReceiverDetectionState;

            // Resolved from the IoC container, so the container must be able to build
            // RieErrorHandler before this view model is created.
            _rieErrorHandler = Mvx.IoCProvider.IoCConstruct<RieErrorHandler>();
            _tracker = tracker;
            // Each animation model is assigned once here. Their set-once setters ignore any later
            // assignment.
            LeftHIConnectionPulse = new AnimatedAlertViewModel();
            RightHIConnectionPulse = new AnimatedAlertViewModel();

            LeftStreamerConnectionPulse = new AnimatedAlertViewModel();
            RightStreamerConnectionPulse = new AnimatedAlertViewModel();

            WatchConnectionPulse = new AnimatedAlertViewModel();

            // An empty centre icon until the first single-tile pass replaces it.
            CenterStreamerImageViewModel = new IconViewModel();
            
            // Both buttons are created as close buttons with their own command handlers.
            BatteryDialogLearnMoreButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(nameof(Resources.Strings.ConnectivityBatteryStatusInfoButtonLearnMore)), new MvxCommand(BatteryAlerthandleLearnMore), isCloseButton: true);
            BatteryDialogCancelButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(nameof(Resources.Strings.ConnectivityBatteryStatusInfoButtonCancel)), new MvxCommand(BatteryAlertHandleCancel), isCloseButton: true);

            HeaderViewModel = Common.Factories.HeaderViewModelFactory.CreateHeader(new StringsIds(nameof(Resources.Strings.TabBarStatusTitle)), ColorStyles.Dark);

            // These lambdas read HiLeft and HiRight when they run, not when they are created. The
            // dialogs therefore follow a hearing system switch.
            ShowDeviceDialogCommand = new MvxCommand(DoShowDeviceDialog);
            ShowHiDialogCommand = new MvxCommand(DoShowHiDialog);
            ShowLeftBatteryDialogCommand = new MvxCommand(() => ShowBatteriesLevelDialog(HiLeft));
            ShowRightBatteryDialogCommand = new MvxCommand(() => ShowBatteriesLevelDialog(HiRight));
            ShowMeHowCommand = new MvxCommand(() => ShowMeHowDialog());
            ShowLeftRechargeableBatteryDialogCommand = new MvxCommand(() => ShowBatteriesLevelDialog(HiLeft));
            ShowRightRechargeableBatteryDialogCommand = new MvxCommand(() => ShowBatteriesLevelDialog(HiRight));
            // The aid argument is passed through, while the receiver dialog shown depends only on
            // the side fixed in each method.
            ShowLeftRieDialogCommand = new MvxCommand(async () => await DoShowLeftRieDialogDialog(HiLeft));
            ShowRightRieDialogCommand = new MvxCommand(async () => await DoShowRightRieDialogDialog(HiRight));

            // The header uses the toolbar centre style with white text, and the body uses the tab
            // style with its selected colour as text colour.
            FontStyle showTurnOnBluetoothHeaderFontStyle = SharedThemeManager.DarkTheme.FontStyles.ToolbarItemActiveCenter;
            showTurnOnBluetoothHeaderFontStyle.TextColor = PelnoDor.WhiteColor;
            TurnOnBluetoothHeaderLabelModel = new LabelViewModel
            {
                Text = new StringsIds(nameof(Resources.Strings.ErrorBluetoothHeader)),
                FontStyle = showTurnOnBluetoothHeaderFontStyle
            };

            FontStyle showTurnOnBluetoothFontStyle = SharedThemeManager.DarkTheme.FontStyles.TabActive;
            showTurnOnBluetoothFontStyle.TextColor = showTurnOnBluetoothFontStyle.SelectedColor;
            TurnOnBluetoothLabelModel = new LabelViewModel
            {
                Text = new StringsIds(nameof(Resources.Strings.ErrorBluetoothConnectionBody)),
                FontStyle = showTurnOnBluetoothFontStyle
            };

            // This fixed icon name and the show-how title are set once here.
            BlueToothImageName = "icon_bluetooth_s";
            ShowMeHowTitle = Resources.Strings.BluetoothShowHowToEnableButtonText;

            // Both receiver icons use the alert image with an empty normal colour. Only their
            // visibility flags change later.
            LeftRieImage = new IconViewModel() { IconName = HiTransducerErrorImage, NormalColor = PelnoDor.Empty };
            RightRieImage = new IconViewModel() { IconName = HiTransducerErrorImage, NormalColor = PelnoDor.Empty };

            // Resetting before the hearing system is attached lets the issue flags start false
            // even if attaching triggers events.
            ResetIssues();

            // AttachToHearingSystem runs before BleManager and ChargingManager are stored. Nothing
            // reached from it may read those managers.
            hearingModel = model;
            hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
            AttachToHearingSystem(hearingModel.CurrentHearingSystem);

            // The managers are stored before the battery levels are read, because ChargingManager
            // is read on the lines that follow.
            BleManager = bleManager;
            ChargingManager = chargingManager;
            // The battery levels must be read before the animated charging models are built from
            // them.
            LeftBatteryLevel = ChargingManager.LeftBatteryLevel;
            RightBatteryLevel = ChargingManager.RightBatteryLevel;
            LeftHIAnimatedCharging = new AnimatedChargingViewModel(LeftBatteryLevel);
            RightHIAnimatedCharging = new AnimatedChargingViewModel(RightBatteryLevel);
            // The centre streamer indicator starts at Full until a mixed-in source reports its own
            // level.
            CenterStreamerBatteryLevel = new AnimatedChargingViewModel(BatteryLevel.Full);
            AuracastManager = auracastManager ?? throw new ArgumentNullException(nameof(auracastManager));

            // This analysis needs the managers, aids and animation models assigned above, so it
            // must stay last before the subscriptions.
            AnalyzeConnectivity();
            // EvaluateReceiverDetectionState calls AnalyzeConnectivity again after updating the
            // receiver flags, so construction runs the full analysis twice.
            EvaluateReceiverDetectionState();

            // Subscribing only after the first analysis means no Bluetooth or charging event runs
            // against a partly set up view model.
            BleManager.OnStateChanged += OnBLEStateChanged;
            ChargingManager.UpdateChargingStatusChanged += UpdateChargingStatus;
        }

        /// <summary>
        /// Refreshes the whole screen each time the view appears. This also catches aid changes
        /// that HiPropertyChanged ignores.
        /// </summary>
        public override void ViewAppearing()
        {
            AnalyzeConnectivity();
        }

        /// <summary>
        /// Detaching from the old system before attaching prevents handlers on the old aids from
        /// driving this screen.
        /// </summary>
        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            // Both systems must be non-null, since each one's Left and Right instruments are read.
            DetachFromHearingSystem(oldHearingSystem);
            AttachToHearingSystem(newHearingSystem);

            AnalyzeConnectivity();
            // After a switch, the home disable state, receiver flags and demo mode listeners are
            // refreshed as well. The receiver step triggers one more full analysis.
            EvaluateHomeDisableState();
            EvaluateReceiverDetectionState();
            OnDemoModeUpdated();
        }

        /// <summary>
        /// The argument is not used; the manager's current State is read instead.
        /// AnalyzeConnectivity then recomputes BlueToothEnabled with the same check plus
        /// RunningInDevice.
        /// </summary>
        private void OnBLEStateChanged(BLEState state)
        {
            this.BlueToothEnabled = BleManager.State == BLEState.On;
            AnalyzeConnectivity();
        }

        /// <summary>
        /// newHearingSystem must not be null, because its Left and Right are read at once. Both
        /// instruments get the same handlers.
        /// </summary>
        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            // Attaching again detaches the current system first, so handlers are never added
            // twice.
            if (hearingSystem != null)
            {
                DetachFromHearingSystem(hearingSystem);
            }

            hearingSystem = newHearingSystem;

            // HiLeft and HiRight are replaced here. Commands and properties that read them follow
            // the new system from now on.
            HiLeft = hearingSystem.Left;
            HiRight = hearingSystem.Right;
            HiLeft.PropertyChanged += HiPropertyChanged;
            HiRight.PropertyChanged += HiPropertyChanged;
            HiLeft.BatteryLowMelodyPlayed += InvokeDoShowBatteryLowNotification;
            HiRight.BatteryLowMelodyPlayed += InvokeDoShowBatteryLowNotification;
        }

        /// <summary>
        /// Removing a handler that is not attached has no effect on a C# event. Calling this for an
        /// already detached system therefore changes nothing.
        /// </summary>
        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            oldHearingSystem.Left.PropertyChanged -= HiPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= HiPropertyChanged;
            oldHearingSystem.Left.BatteryLowMelodyPlayed -= InvokeDoShowBatteryLowNotification;
            oldHearingSystem.Right.BatteryLowMelodyPlayed -= InvokeDoShowBatteryLowNotification;
        }

        /// <summary>
        /// Resets the flags that AnalyzeConnectivity derives from the aids. Battery levels,
        /// charging flags, receiver error flags, streamer images, the centre battery state, the
        /// dialog-seen flags and most visibility flags are left alone. Of the visibility flags,
        /// only the two streamer pulses are reset.
        /// </summary>
        private void ResetIssues()
        {
            LeftStreamerConnectionIssue = false;
            LeftDoubleStreamerConnectionIssue = false;

            RightStreamerConnectionIssue = false;
            RightDoubleStreamerConnectionIssue = false;

            LeftSingleStreamerConnectionIssue = false;
            RightSingleStreamerConnectionIssue = false;

            LeftConnectionIssue = false;
            RightConnectionIssue = false;

            UnsupportedButConnectedHearingAids = false;
            NoPairedHearingAids = false;

            WatchConnectionState = WatchConnectivity.NotUsed;
            NumberOfStreamers = 0;

            LeftSideConnectedAndStreamerPaired = false;
            RightSideConnectedAndStreamerPaired = false;

            LeftSideConnectedAndInLegalAutoprogram = false;
            RightSideConnectedAndInLegalAutoprogram = false;
            DookuSpecialBtbCaseLeft = false;
            DookuSpecialBtbCaseRight = false;
            DookuMixInCaseIphoneLeft = false;
            DookuMixInCaseIphoneRight = false;
            CenterStreamerImage  = string.Empty;
            CenterStreamerLabel = string.Empty;
            CenterStreamerIssue = false;
            LeftStreamerLabel = string.Empty;
            RightStreamerLabel = string.Empty;
            DookuMixInCaseInCallLeft = false;
            DookuMixInCaseInCallRight = false;
            RightStreamerConnectionPulseVisible = false;
            LeftStreamerConnectionPulseVisible = false;
        }
        /// <summary>
        /// Runs its stages in order: aid and streamer flags, Bluetooth, charging and battery levels
        /// with the low-battery dialog, aid icons and animated models, placeholders, per-side
        /// visibility, streamer tiles, mix-in overrides, connection images, then the update event.
        /// hearingSystem, HiLeft and HiRight must already be set. It also runs inside handlers, so
        /// one aid event can show a dialog.
        /// </summary>
        public void AnalyzeConnectivity()
        {
            // Every issue flag is reset first, so each pass rebuilds the whole screen state from
            // the current aids. Nothing carries over from an earlier pass except battery levels
            // and the low-battery "seen" flags.
            ResetIssues();
            // These locals default to false. With no paired aids, every later rule sees both sides
            // as disconnected, not streaming and not in any mix-in case.
            bool HiLeftConnected = false, HiRightConnected = false, LeftIsDaiIhaSoundtrack = false, RightIsDaiIhaSoundtrack = false;
            bool LeftDeviceIconVisibleSelect = false, RightDeviceIconVisibleSelect = false;
            if (!hearingSystem.AnyPairedHearingInstruments())
            {
                NoPairedHearingAids = true;
            }
            else
            {
                // The battery level argument is passed but only the aid's State decides the
                // result.
                LeftConnectionIssue = CheckConnectivityForHi(HiLeft, LeftBatteryLevel);
                RightConnectionIssue = CheckConnectivityForHi(HiRight, RightBatteryLevel);

                // Each SelectedProgram is read once and reused by all the rules in this block, so
                // it must not be null for a paired system.
                var leftHiSelectedProgram = HiLeft.SelectedProgram;
                var rightHiSelectedProgram = HiRight.SelectedProgram;

                // State is compared by its declared enum order. Connected and any state declared
                // after it count as connected.
                HiLeftConnected = HiLeft.State >= HearingInstrumentState.Connected;
                HiRightConnected = HiRight.State >= HearingInstrumentState.Connected;
                var bothHiAreConnected = HiLeftConnected && HiRightConnected;
                bool leftHaSStreaming = HiLeft.HasStreamerMixedIn;
                bool rightHasStreaming = HiRight.HasStreamerMixedIn;

                // A side also counts as streaming when a streamer is mixed in, even if the aid is
                // not connected or the selected program is not a streaming one.
                LeftSideConnectedAndStreamerPaired = (HiLeftConnected && leftHiSelectedProgram.IsStreamingProgram && leftHiSelectedProgram.IsAvailable) || leftHaSStreaming;
                RightSideConnectedAndStreamerPaired = (HiRightConnected && rightHiSelectedProgram.IsStreamingProgram && rightHiSelectedProgram.IsAvailable) || rightHasStreaming;

                // An auto program counts as legal in three cases: it is the selected auto index,
                // it is an auto-category program with TSG disabled, or it is a coil program.
                LeftSideConnectedAndInLegalAutoprogram = HiLeftConnected && ((leftHiSelectedProgram.IsAutoProgram && HiLeft.SelectedProgramIndex == ProgramIndex.Auto) || (!leftHiSelectedProgram.TSGEnabled && (leftHiSelectedProgram.Category == ProgramCategory.Auto)) || (leftHiSelectedProgram.Category == ProgramCategory.Coil));
                RightSideConnectedAndInLegalAutoprogram = HiRightConnected && ((rightHiSelectedProgram.IsAutoProgram && HiRight.SelectedProgramIndex == ProgramIndex.Auto) || (!rightHiSelectedProgram.TSGEnabled && (rightHiSelectedProgram.Category == ProgramCategory.Auto)) || (rightHiSelectedProgram.Category == ProgramCategory.Coil));

                // These telecoil and soundtrack flags feed only the connection image rule at the
                // end, not the streamer count.
                RightIsDaiIhaSoundtrack = rightHiSelectedProgram.UnifiedEnvironmentId == (uint)GnProgramScenarios.Telecoil || rightHiSelectedProgram.UnifiedEnvironmentId == (uint)GnProgramScenarios.SoundTrack || rightHiSelectedProgram.UnifiedEnvironmentId == (uint)GnProgramScenarios.IhaDaiSoundtrack;
                LeftIsDaiIhaSoundtrack = leftHiSelectedProgram.UnifiedEnvironmentId == (uint)GnProgramScenarios.Telecoil || leftHiSelectedProgram.UnifiedEnvironmentId == (uint)GnProgramScenarios.SoundTrack || leftHiSelectedProgram.UnifiedEnvironmentId == (uint)GnProgramScenarios.IhaDaiSoundtrack;

                var anyMixInSupported = HiLeft.MixInSupported || HiRight.MixInSupported;
                
                // The device icon for an auto program is suppressed as soon as either aid supports
                // mix-in, even if only the other side does.
                LeftDeviceIconVisibleSelect = LeftSideConnectedAndInLegalAutoprogram && !anyMixInSupported;
                RightDeviceIconVisibleSelect = RightSideConnectedAndInLegalAutoprogram && !anyMixInSupported;
                // Dooku-or-later platforms use MixInState: Supported is treated as the BTB case
                // and Detected as a phone mix-in outside a call. Any state other than NotSupported
                // during a call counts as the in-call case.
                DookuSpecialBtbCaseLeft = (HiLeft.Info.ProductInfo.Platform >= ProductInformationPlatform.D && HiLeft.MixInSupported && HiLeft.MixInState == HIMixInState.Supported) && HiLeftConnected;
                DookuSpecialBtbCaseRight = (HiRight.Info.ProductInfo.Platform >= ProductInformationPlatform.D && HiRight.MixInSupported && HiRight.MixInState == HIMixInState.Supported) && HiRightConnected;
                DookuMixInCaseIphoneLeft = (HiLeft.Info.ProductInfo.Platform >= ProductInformationPlatform.D && HiLeft.MixInSupported && HiLeft.MixInState == HIMixInState.Detected) && HiLeftConnected && !InCallState;
                DookuMixInCaseIphoneRight = (HiRight.Info.ProductInfo.Platform >= ProductInformationPlatform.D && HiRight.MixInSupported && HiRight.MixInState == HIMixInState.Detected) && HiRightConnected && !InCallState;
                DookuMixInCaseInCallLeft = (HiLeft.Info.ProductInfo.Platform >= ProductInformationPlatform.D && HiLeft.MixInSupported && HiLeft.MixInState != HIMixInState.NotSupported) && HiLeftConnected && InCallState;
                DookuMixInCaseInCallRight = (HiRight.Info.ProductInfo.Platform >= ProductInformationPlatform.D && HiRight.MixInSupported && HiRight.MixInState != HIMixInState.NotSupported) && HiRightConnected && InCallState;

                // The in-call mix-in flags are not part of this test. A side that is only in the
                // in-call case therefore leaves NumberOfStreamers at 0 from the reset.
                if (LeftSideConnectedAndStreamerPaired || RightSideConnectedAndStreamerPaired
                    || LeftSideConnectedAndInLegalAutoprogram || RightSideConnectedAndInLegalAutoprogram
                    || DookuSpecialBtbCaseLeft || DookuSpecialBtbCaseRight
                    || DookuMixInCaseIphoneLeft || DookuMixInCaseIphoneRight)
                {
                    // Two streamer tiles are shown only when both aids are connected and feed
                    // different inputs. That means one side streams while the other is in a legal
                    // auto program or has a different BTB mix-in state, or both sides stream
                    // different programs, or both sit in different auto programs. The same program
                    // on both sides falls through to the single-tile branch.
                    if (bothHiAreConnected
                        && (((LeftSideConnectedAndStreamerPaired && (RightSideConnectedAndInLegalAutoprogram || DookuSpecialBtbCaseLeft != DookuSpecialBtbCaseRight))
                        || ((LeftSideConnectedAndInLegalAutoprogram || DookuSpecialBtbCaseLeft != DookuSpecialBtbCaseRight) && RightSideConnectedAndStreamerPaired))
                        || ((LeftSideConnectedAndStreamerPaired && RightSideConnectedAndStreamerPaired && !IsSameProgram(leftHiSelectedProgram, rightHiSelectedProgram))
                        || (LeftSideConnectedAndInLegalAutoprogram && RightSideConnectedAndInLegalAutoprogram && !IsSameProgram(leftHiSelectedProgram, rightHiSelectedProgram)))))
                    {
                        // In this two-tile case, a side that should feed its tile but has no
                        // connected device gets both issue flags and its streamer pulse. The other
                        // side's flags stay false.
                        NumberOfStreamers = 2;
                        bool leftInLegalOrStreaming = LeftSideConnectedAndStreamerPaired || LeftSideConnectedAndInLegalAutoprogram;
                        // Example: the left aid streams, the right is in a legal auto program, and
                        // HiLeft.IsDeviceConnected is false. The left streamer is then flagged as
                        // lost and pulses, while the right is unaffected.
                        if (leftInLegalOrStreaming && !HiLeft.IsDeviceConnected)
                        {
                            LeftStreamerConnectionIssue = true;
                            LeftDoubleStreamerConnectionIssue = true;
                            LeftStreamerConnectionPulseVisible = true;
                        }
                        else
                        {
                            // LeftStreamerConnectionIssue is not assigned here, so it keeps false
                            // from ResetIssues.
                            LeftDoubleStreamerConnectionIssue = false;
                            LeftStreamerConnectionPulseVisible = false;
                        }

                        bool RightInLegalOrStreaming = (RightSideConnectedAndStreamerPaired || RightSideConnectedAndInLegalAutoprogram);
                        if (RightInLegalOrStreaming && !HiRight.IsDeviceConnected)
                        {
                            RightStreamerConnectionIssue = true;
                            RightDoubleStreamerConnectionIssue = true;
                            RightStreamerConnectionPulseVisible = true;
                        }
                        else
                        {
                            RightDoubleStreamerConnectionIssue = false;
                            RightStreamerConnectionPulseVisible = false;
                        }
                    }

                    else if (bothHiAreConnected && IsOneSideInMixInOtherRegularStreaming())
                    {
                        // This second two-tile case covers exactly one side in BTB mix-in while
                        // either side streams. On a device issue it sets the issue flags but no
                        // streamer pulse, so the pulse stays false from ResetIssues.
                        NumberOfStreamers = 2;
                        bool leftInLegalOrStreaming = LeftSideConnectedAndStreamerPaired || LeftSideConnectedAndInLegalAutoprogram;
                        if (leftInLegalOrStreaming && !HiLeft.IsDeviceConnected)
                        {
                            LeftStreamerConnectionIssue = true;
                            LeftDoubleStreamerConnectionIssue = true;
                        }
                        else
                        {
                            LeftStreamerConnectionPulseVisible = false;
                        }

                        bool RightInLegalOrStreaming = (RightSideConnectedAndStreamerPaired || RightSideConnectedAndInLegalAutoprogram);
                        if (RightInLegalOrStreaming && !HiRight.IsDeviceConnected)
                        {
                            RightStreamerConnectionIssue = true;
                            RightDoubleStreamerConnectionIssue = true;
                        }
                        else
                        {
                            RightStreamerConnectionPulseVisible = false;
                        }
                    }
                    else
                    {
                        // Example: the left aid streams and the right is NotConnected.
                        // bothHiAreConnected is false, so neither two-tile test matches and this
                        // branch gives one tile.
                        NumberOfStreamers = 1;

                        // A phone mix-in or in-call mix-in with no BTB mix-in on either side hides
                        // the streamer tile entirely. For example, an iPhone mix-in on the left
                        // only gives 0 streamers, not 1.
                        if (((DookuMixInCaseIphoneLeft || DookuMixInCaseIphoneRight) &&  (!DookuSpecialBtbCaseLeft && !DookuSpecialBtbCaseRight))
                            || ((DookuMixInCaseInCallLeft || DookuMixInCaseInCallRight)
                            && (!DookuSpecialBtbCaseLeft && !DookuSpecialBtbCaseRight)))
                        {
                            NumberOfStreamers = 0;
                        }

                        // A side feeds the tile when it streams, or when it is in a legal auto
                        // program and no aid supports mix-in.
                        bool LeftStreamingDevice = (LeftSideConnectedAndStreamerPaired || LeftDeviceIconVisibleSelect);
                        if (LeftStreamingDevice && !HiLeft.IsDeviceConnected && !HiLeft.HasStreamerMixedIn)
                        {
                            LeftStreamerConnectionIssue = true;
                            LeftSingleStreamerConnectionIssue = true;
                        }

                        // The nested test below matches the left-side rule. The side must feed the
                        // tile, have no connected device and have no mixed-in streamer.
                        bool RightStreamingDevice = RightSideConnectedAndStreamerPaired || RightDeviceIconVisibleSelect;
                        if (RightStreamingDevice)
                        {
                            if (RightSideConnectedAndStreamerPaired && !HiRight.IsDeviceConnected && !HiRight.HasStreamerMixedIn
                            || RightDeviceIconVisibleSelect && !HiRight.IsDeviceConnected && !HiRight.HasStreamerMixedIn)
                            {
                                RightStreamerConnectionIssue = true;
                                RightSingleStreamerConnectionIssue = true;
                            }
                        }

                        // This is computed only in the single-tile branch. On other passes it
                        // stays false from ResetIssues.
                        CenterStreamerIssue = LeftSingleStreamerConnectionIssue || RightSingleStreamerConnectionIssue;

                        // The streamer pulse is suppressed when the aid itself has a connection
                        // issue, so only the aid's own pulse shows.
                        if (LeftStreamerConnectionIssue && !LeftConnectionIssue)
                            LeftStreamerConnectionPulseVisible = true;
                        else
                            LeftStreamerConnectionPulseVisible = false;

                        if(RightStreamerConnectionIssue && !RightConnectionIssue)
                            RightStreamerConnectionPulseVisible = true;
                        else
                            RightStreamerConnectionPulseVisible = false;
                    }
                }
            }

            // Bluetooth counts as off only when running on a real device. In other runs the screen
            // always behaves as if Bluetooth were on.
            BlueToothEnabled = true;

            if ((hearingModel.RunningInDevice) && (BleManager.State != BLEState.On))
            {
                BlueToothEnabled = false;
            }

            // The charging flags are refreshed before the battery levels, because the dialog check
            // below skips a side that is charging.
            RightSideIsCharging = ChargingManager.RightSideIsCharging;
            LeftSideIsCharging = ChargingManager.LeftSideIsCharging;
            // The previous levels are captured before they are refreshed, so that a downward step
            // into Empty can be detected and raise the low-battery dialog once.
            var oldLeft = LeftBatteryLevel;
            var oldRight = RightBatteryLevel;
            LeftBatteryLevel = ChargingManager.LeftBatteryLevel;
            RightBatteryLevel = ChargingManager.RightBatteryLevel;
            // The left side wins if both sides dropped to Empty in the same pass. The right side
            // is then reported on a later pass only if its level falls again.
            var hi = GetHearingInstrumentToShowBatteriesLevelDialogFor(oldLeft, oldRight);

            // ShowBatteriesLevelDialog can still suppress this dialog when that side's seen flag
            // is set.
            if (hi != null)
                ShowBatteriesLevelDialog(hi);

            // The icons are built after the charging and battery refresh, because they read those
            // values together with the connection and receiver flags.
            LeftHIImage = EvaluateLeftIconViewModel();
            RightHIImage = EvaluateRightIconViewModel();

            LeftHIAnimatedCharging.BatteryLevel = LeftBatteryLevel;
            RightHIAnimatedCharging.BatteryLevel = RightBatteryLevel;
            // IsConnected comes from the locals, so with no paired aids both charging models show
            // as disconnected.
            LeftHIAnimatedCharging.IsConnected = HiLeftConnected;
            RightHIAnimatedCharging.IsConnected = HiRightConnected;
            LeftHIAnimatedCharging.IsCharging = LeftSideIsCharging;
            RightHIAnimatedCharging.IsCharging = RightSideIsCharging;

            // The placeholder image also covers Bluetooth being off outside demo mode, while the
            // label below is limited to pairing problems. This lets the Bluetooth prompt reuse the
            // image without the "no aids" text.
            if (UnsupportedButConnectedHearingAids || NoPairedHearingAids || (!IsInDemoMode && !BlueToothEnabled))
            {
                NoHearingAidsPairedImageVisible = true;
            }
            else
            {
                NoHearingAidsPairedImageVisible = false;
            }

            if (UnsupportedButConnectedHearingAids || NoPairedHearingAids)
            {
                NoHearingAidsPairedLabelVisible = true;
            }
            else
            {
                NoHearingAidsPairedLabelVisible = false;
            }

            if ((!IsInDemoMode && !BlueToothEnabled))
            {
                BlueToothElementsVisible = true;
            }
            else
            {
                BlueToothElementsVisible = false;
            }

            // NormalUIActive depends on the two placeholder flags set just above, so this block
            // must stay after them.
            if (HiLeft.State != HearingInstrumentState.NotPaired && NormalUIActive)
            {
                LeftSideVisible = true;
                // For a visible side, exactly one of the charging view and the text label is
                // shown, chosen by BatteryChargingSupported.
                LeftSideChargingVisible = HiLeft.BatteryChargingSupported && LeftSideVisible;
                LeftSideLabelVisible = !HiLeft.BatteryChargingSupported && LeftSideVisible;
            }
            else
            {
                LeftSideVisible = false;
                LeftSideChargingVisible = false;
                LeftSideLabelVisible = false;
            }

            if (HiRight.State != HearingInstrumentState.NotPaired && NormalUIActive)
            {
                RightSideVisible = true;
                RightSideChargingVisible = HiRight.BatteryChargingSupported && RightSideVisible;
                RightSideLabelVisible = !HiRight.BatteryChargingSupported && RightSideVisible;
            }
            else
            {
                RightSideVisible = false;
                RightSideChargingVisible = false;
                RightSideLabelVisible = false;
            }


            // This repeats the visibility test from above. Only the aid pulse and the battery tint
            // are decided here.
            if (HiLeft.State != HearingInstrumentState.NotPaired && NormalUIActive)
            {
                if (LeftConnectionIssue)
                {
                    LeftHIConnectionPulseVisible = true;
                }
                else
                {
                    LeftHIConnectionPulseVisible = false;
                    // The battery tint applies only to non-rechargeable aids with no receiver
                    // fault, and only when the level is low but not Empty (see
                    // ShouldTintBatteriesDueToLevel).
                    if (
                        (ShouldTintBatteriesDueToLevel(LeftBatteryLevel))
                        && !HiLeft.BatteryChargingSupported
                        && !LeftReceiverDetectionErrorVisible)
                    {
                        LeftBatteryImageVisible = true;
                    }
                    else
                    {
                        LeftBatteryImageVisible = false;
                    }
                }
            }
            else
            {
                // LeftBatteryImageVisible is not assigned on this path, so it keeps the value from
                // an earlier pass.
                LeftHIConnectionPulseVisible = false;
            }

            if (HiRight.State != HearingInstrumentState.NotPaired && NormalUIActive)
            {
                if (RightConnectionIssue)
                {
                    RightHIConnectionPulseVisible = true;
                }
                else
                {
                    RightHIConnectionPulseVisible = false;
                    if (
                        (ShouldTintBatteriesDueToLevel(RightBatteryLevel))
                        && !HiRight.BatteryChargingSupported
                        && !RightReceiverDetectionErrorVisible)
                    {
                        RightBatteryImageVisible = true;
                    }
                    else
                    {
                        RightBatteryImageVisible = false;
                    }
                }
            }
            else
            {
                RightHIConnectionPulseVisible = false;
            }
            // Both side tiles are filled from their own aid. The image is based on each aid's
            // currently selected program.
            if (NumberOfStreamers == 2 && NormalUIActive)
            {
                LeftStreamerItemsVisible = true;
                RightStreamerItemsVisible = true;

                OneStreamerItemsVisible = false;

                LeftStreamerLabel = GetStreamerLabel(HiLeft);
                RightStreamerLabel = GetStreamerLabel(HiRight);

                LeftStreamerImage = GetStreamerImage(HiLeft, HiLeft.SelectedProgram);
                RightStreamerImage = GetStreamerImage(HiRight, HiRight.SelectedProgram);
            }
            else if (NumberOfStreamers == 1 && NormalUIActive)
            {
                // The side tiles are hidden when the single centre tile is used.
                LeftStreamerItemsVisible = false;
                RightStreamerItemsVisible = false;

                OneStreamerItemsVisible = true;

                // With both aids connected, the left aid supplies the centre tile whenever it is
                // the one streaming, in call or in a legal auto program; otherwise the right aid
                // does. With one aid connected, that aid is used. With neither connected, the
                // right aid is the fallback.
                var single = (HiLeftConnected && HiRightConnected)
                    ? ((DookuMixInCaseInCallLeft || LeftSideConnectedAndStreamerPaired || LeftSideConnectedAndInLegalAutoprogram) ? HiLeft : HiRight)
                    : HiLeftConnected ? HiLeft : HiRight;


                CenterStreamerLabel = GetStreamerLabel(single);
                CenterStreamerImage = GetStreamerImage(single, single.SelectedProgram);
                // A new icon model is created on every single-tile pass, so the view gets a
                // notification each time.
                CenterStreamerImageViewModel = new IconViewModel() { IconName = CenterStreamerImage, NormalColor = SharedThemeManager.LightTheme.Success };

                // Only a mixed-in streamer reports its own battery. For other single sources the
                // centre battery indicator keeps whatever it last showed.
                if (single.HasStreamerMixedIn)
                {
                    ProcessCentralStreamerBatteryIndicator();
                }
            }
            else
            {
                LeftStreamerItemsVisible = false;
                RightStreamerItemsVisible = false;
                OneStreamerItemsVisible = false;
                // This is the only place that clears the centre battery flag. It happens when no
                // tile is shown or the normal UI is inactive.
                CenterStreamerHasBattery = false;
            }

            // The mix-in overrides run after the streamer-count branches, so they win over any
            // visibility set above for the same side.
            if (DookuMixInCaseInCallLeft || DookuMixInCaseIphoneLeft)
            {                
                // A BTB case can coincide only with the in-call flag on the same side. The phone
                // flag needs Detected, while the BTB case needs Supported.
                if(!DookuSpecialBtbCaseLeft)
                {
                    LeftStreamerItemsVisible = false;
                    LeftStreamerConnectionPulseVisible = false;
                }
            }
            if (DookuMixInCaseInCallRight || DookuMixInCaseIphoneRight)
            {            
                if (!DookuSpecialBtbCaseRight)
                {
                    RightStreamerItemsVisible = false;
                    RightStreamerConnectionPulseVisible = false;
                }
            }
            // The conditions are asymmetric: the in-call pair checks only the right BTB flag and
            // the iPhone pair checks only the left one. When they match, every streamer tile and
            // pulse is cleared.
            if ((DookuMixInCaseInCallLeft && DookuMixInCaseInCallRight && !DookuSpecialBtbCaseRight ) 
                || (DookuMixInCaseIphoneLeft && DookuMixInCaseIphoneRight && !DookuSpecialBtbCaseLeft))
            {
                // After this block, no streamer tile or streamer pulse remains visible. The
                // connection images below then come out false as well.
                OneStreamerItemsVisible = false;
                LeftStreamerItemsVisible = false;
                RightStreamerItemsVisible = false;
                LeftStreamerConnectionPulseVisible = false;
                RightStreamerConnectionPulseVisible = false;

            }
            // The connection image needs the single-tile layout with no aid connection issue. The
            // side must then be connected and in BTB mix-in, a legal auto program, streaming, or a
            // telecoil or soundtrack scenario.
            RightStreamerConnectionImageVisible = !RightConnectionIssue && OneStreamerItemsVisible && HiRightConnected && (DookuSpecialBtbCaseRight || RightDeviceIconVisibleSelect || RightSideConnectedAndStreamerPaired || RightIsDaiIhaSoundtrack);
            LeftStreamerConnectionImageVisible = !LeftConnectionIssue && OneStreamerItemsVisible && HiLeftConnected && (DookuSpecialBtbCaseLeft || LeftDeviceIconVisibleSelect || LeftSideConnectedAndStreamerPaired || LeftIsDaiIhaSoundtrack);

            // Listeners run after every property for this pass is set, so they always see a
            // consistent state.
            OnConnectivityUpdated();
        }
        /// <summary>
        /// The call manager is resolved on every read. A missing registration counts as not in a
        /// call.
        /// </summary>
        private bool InCallState
        {
            get
            {
                var callManager = Mvx.IoCProvider.GetSingleton<ICallManager>();
                return callManager != null && callManager.IsInCall;
            }
        }

        /// <summary>
        /// Used only as the second two-tile condition. Exactly one side is in BTB mix-in while
        /// either side has a streaming program or a mixed-in streamer.
        /// </summary>
        private bool IsOneSideInMixInOtherRegularStreaming()
        {
            return IsOnlyOneSideInMixIn() && IsStreaming();
        }

        private bool IsOnlyOneSideInMixIn()
        {
            // Exclusive or: true when exactly one side is in the BTB mix-in case.
            return (!DookuSpecialBtbCaseLeft && DookuSpecialBtbCaseRight) || (DookuSpecialBtbCaseLeft && !DookuSpecialBtbCaseRight);
        }

        private bool IsStreaming()
        {
            return LeftSideConnectedAndStreamerPaired || RightSideConnectedAndStreamerPaired;
        }

        /// <summary>
        /// An Empty battery counts as a problem only while that side is not charging. For example,
        /// Empty and charging does not block ShowCharging.
        /// </summary>
        public bool IsThereSomethingWrong()
        {
            // Reads flags last set by AnalyzeConnectivity and EvaluateReceiverDetectionState, so
            // the answer reflects the most recent pass.
            if (LeftStreamerConnectionIssue || RightStreamerConnectionIssue 
                || LeftConnectionIssue || RightConnectionIssue || UnsupportedButConnectedHearingAids 
                || NoPairedHearingAids || LeftReceiverDetectionErrorVisible || RightReceiverDetectionErrorVisible
                || (LeftBatteryLevel == BatteryLevel.Empty && !LeftSideIsCharging) || (RightBatteryLevel == BatteryLevel.Empty && !RightSideIsCharging))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the listed aid properties trigger a refresh. A change to any other property leaves
        /// the screen as it is until the next event or ViewAppearing.
        /// </summary>
        private void HiPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Whichever aid sends the event, the whole screen is refreshed. The sender is not used
            // to limit the work to one side.
            IHearingInstrument hi = sender as IHearingInstrument;
            if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.State))
            {
                // A State change also refreshes the home disable state and the tracked
                // connected-not-charging value, in that order.
                AnalyzeConnectivity();
                EvaluateHomeDisableState();
                TrackingConnectionState();
            }
            else if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.HasDevice))
            {
                AnalyzeConnectivity();
            }
            else if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.IsDeviceConnected))
            {
                AnalyzeConnectivity();
            }
            else if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.BatteryLevel))
            {
                // Battery, full-battery and charging-state changes also refresh the home disable
                // state, because the charging manager's state can override it.
                AnalyzeConnectivity();
                EvaluateHomeDisableState();
            }
            else if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.IsBatteryFull))
            {
                AnalyzeConnectivity();
                EvaluateHomeDisableState();
            }
            else if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.SelectedProgramIndex))
            {
                AnalyzeConnectivity();
            }
            else if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.MixInState))
            {
                AnalyzeConnectivity();
            }
            else if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.BatteryChargingSupported))
            {
                AnalyzeConnectivity();
            }
            else if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.BatteryChargingState))
            {
                AnalyzeConnectivity();
                EvaluateHomeDisableState();
            }
            else if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.CurrentStreamSourceSlotIndex))
            {
                AnalyzeConnectivity();
            }
        }

        /// <summary>
        /// Flashing needs exactly one aid Connected and the other NotConnected. Connecting or
        /// NotPaired on either side does not flash.
        /// </summary>
        public bool BadgeShouldBeFlashing()
        {
            // Example: left Connected and right NotConnected gives true. Left Connected and right
            // Connecting gives false.
            bool XORConnectedLeft = hearingSystem.Left.State == HearingInstrumentState.Connected 
                && hearingSystem.Right.State == HearingInstrumentState.NotConnected;

            bool XORConnectedRight = hearingSystem.Left.State == HearingInstrumentState.NotConnected
                && hearingSystem.Right.State == HearingInstrumentState.Connected;

            return XORConnectedLeft || XORConnectedRight;
        }

        /// <summary>
        /// The profile property is sent only when the value changes, so repeated state events do
        /// not resend it.
        /// </summary>
        private void TrackingConnectionState()
        {
            //Track connected badge not charging
            bool connectedNotCharging = hearingSystem.AnyConnectedHearingInstruments() && !hearingSystem.IsHIsCharging();
            // hearingSystem must be set, because the connected and charging checks are asked of
            // it.
            if (connectedNotCharging != ConnectedNotCharging)
            {
                ConnectedNotCharging = connectedNotCharging;
                // The value is sent as the text of the bool, True or False.
                _tracker.UserProfileEvent().SetUserProfile(ConnectedNotCharging.ToString(), UserProfile.ConnectedNotCharging);
            }

        }

        /// <summary>
        /// Returns true when no paired aid reports NotCharging, including when none are paired.
        /// Unknown charging states do not count as not charging.
        /// </summary>
        private bool GetSystemChargingState()
        {
            //If any of the saved HIs is not charging, then system is not charging
            foreach (IHearingInstrument hi in hearingSystem.GetPairedHearingInstruments())
            {
                if (hi.BatteryChargingState == HIBatteryChargingState.HIBatteryIsNotCharging)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing until MainViewModel and its home disable model exist. This is why it is
        /// also called after a delay once MainViewModel is set.
        /// </summary>
        public void EvaluateHomeDisableState()
        {
            // The null-conditional reads let this run before MainViewModel or its home model
            // exist, without throwing.
            var home = mainViewModel?.Home;
            if (home?.DisableStateModel != null)
            {
                home.DisableStateModel.HomeDisableState = SetHomeDisableState();
            }
        }

        #region ImageCalculation
        /// <summary>
        /// Builds a new icon on each call. Example: a rechargeable right aid at Empty and charging
        /// has errorVisible true, so it gets the normal image with the failure tint.
        /// </summary>
        private IconViewModel EvaluateRightIconViewModel()
        {
            var iconNameRight = RightHiNormalImage;
            // An Empty battery is shown as an error only on rechargeable aids. Non-rechargeable
            // aids use the battery tint instead.
            bool errorVisible = RightConnectionIssue || (RightBatteryLevel == BatteryLevel.Empty && HiRight.BatteryChargingSupported) || RightReceiverDetectionErrorVisible;

            bool iconChargingVisible = RightSideIsCharging;

            // An error wins over charging for both the icon and the tint. The transmitter images
            // below keep the same rule.
            iconNameRight = iconChargingVisible && !errorVisible ? RightHiChargingImage : RightHiNormalImage;

            var normalColor =
                    errorVisible ? DeviceFailureTintColor :
                    iconChargingVisible ? DeviceSuccessTintColor :
                    TextFontColor;

            // In a BiCROS fitting where the right side is the transmitter, the receiver images
            // replace the aid images. The tint chosen above is kept.
            if (IsCrosBiCrosFitting && IsBiCrosTransmitterRight)
            {
                iconNameRight = iconChargingVisible && !errorVisible ? RightHiTransmitterChargingImage : RightHiTransmitterImage;
            }

            return new IconViewModel() { IconName = iconNameRight, NormalColor = normalColor };
        }

        /// <summary>
        /// Mirrors EvaluateRightIconViewModel using the left-side flags, battery level and
        /// transmitter check.
        /// </summary>
        private IconViewModel EvaluateLeftIconViewModel()
        {
            var iconNameLeft = LeftHiNormalImage;
            bool errorVisible = LeftConnectionIssue || (LeftBatteryLevel == BatteryLevel.Empty && HiLeft.BatteryChargingSupported) || LeftReceiverDetectionErrorVisible;

            bool iconChargingVisible = LeftSideIsCharging;

            iconNameLeft = iconChargingVisible && !errorVisible ? LeftHiChargingImage : LeftHiNormalImage;

            var normalColor =
                   errorVisible ? DeviceFailureTintColor :
                   iconChargingVisible ? DeviceSuccessTintColor :
                   TextFontColor;

            if (IsCrosBiCrosFitting && IsBiCrosTransmitterLeft)
            {
                iconNameLeft = iconChargingVisible && !errorVisible ? LeftHiTransmitterChargingImage : LeftHiTransmitterImage;
            }

            return new IconViewModel() { IconName = iconNameLeft, NormalColor = normalColor };
        }
            #endregion ImageCalculation

         /// <summary>
         /// Adapts the RieStatusChanged event signature to the parameterless evaluation below.
         /// </summary>
         private void EvaluateReceiverDetectionState(object sender, RieStatusChangedEventArgs args)
        {
            EvaluateReceiverDetectionState();
        }

        private void EvaluateReceiverDetectionState()
        {
            // The current status is read from the manager each time, so a missed event is
            // corrected by the next evaluation.
            RieStatus rieStatus = _receiverInEarManager.CurrentRieStatus;

            // Both means the fault is shown on each side. Any error state other than NotOk clears
            // both flags.
            LeftReceiverDetectionErrorVisible = (rieStatus.HiSide == RieErrorSide.Left || rieStatus.HiSide == RieErrorSide.Both) && rieStatus.ErrorState == RieErrorState.NotOk;
            RightReceiverDetectionErrorVisible = (rieStatus.HiSide == RieErrorSide.Right || rieStatus.HiSide == RieErrorSide.Both) && rieStatus.ErrorState == RieErrorState.NotOk;

            // Reanalysis is required because battery visibility and icon tint read these flags.
            AnalyzeConnectivity();
        }
        /// <summary>
        /// Only NotConnected and Connecting count as issues. Connected, NotPaired and any other
        /// state do not. The level argument is not read.
        /// </summary>
        private bool CheckConnectivityForHi(IHearingInstrument hi, BatteryLevel level)
        {
            bool issue = false;
            switch (hi.State)
            {
                case HearingInstrumentState.NotConnected:
                    issue = true;
                    break;

                case HearingInstrumentState.Connecting:
                    issue = true;
                    break;
            }
            return issue;
        }

        /// <summary>
        /// Tint applies strictly below Transition3, excluding NotUsed and Empty. Empty is handled
        /// as an error rather than a tint.
        /// </summary>
        public bool ShouldTintBatteriesDueToLevel(BatteryLevel level)
        {
            // Compares by the enum's declared order. Which named levels fall below Transition3
            // therefore depends on that declaration.
            return level < BatteryLevel.Transition3 && level != BatteryLevel.NotUsed && level != BatteryLevel.Empty;
        }


        /// <summary>
        /// Null on either side means different programs. A match needs both an equal name and an
        /// equal index.
        /// </summary>
        public bool IsSameProgram(IProgram p1, IProgram p2)
        {
            bool sameProgram = false;
            if(p1 == null || p2 == null)
            {
                return sameProgram;
            }
            // p1.Name must not be null, because Equals is called on it.
            if (p1.Name.Equals(p2.Name) && p1.Index == p2.Index)
            {
                sameProgram = true;
            }
            return sameProgram;
        }

        /// <summary>
        /// An aid is reported as lost only if it is in use and has a connection issue, so an aid
        /// not in use never triggers this dialog.
        /// </summary>
        private void DoShowHiDialog()
        {
            var txt = new StringsIds();

            var leftHiLost = HiLeft.InUse && LeftConnectionIssue;
            var rightHiLost = HiRight.InUse && RightConnectionIssue;
            if (leftHiLost && rightHiLost )
                txt = new StringsIds(nameof(Resources.Strings.ConnectivityInfoBothHILost));
            else if (leftHiLost )
                txt = new StringsIds(nameof(Resources.Strings.ConnectivityInfoLeftHILost));
            else if (rightHiLost)
                txt = new StringsIds(nameof(Resources.Strings.ConnectivityInfoRightHILost));

            // An empty text means no side is lost, so no dialog is shown.
            if (!string.IsNullOrEmpty(txt.Text))
                DialogViewModel.ShowDialog(new StringsIds(nameof(Resources.Strings.ConnectivityInfoTitle)),
                    txt, yOffset: 130f, DialogPlacement.Top, uitestid: UITestIDs.DialogBoxHiConnectionIssue);
        }

        /// <summary>
        /// Reports the streamer issue flags from the last pass. Both sides together get one
        /// combined message.
        /// </summary>
        private void DoShowDeviceDialog()
        {
            var txt = new StringsIds();

            if (RightStreamerConnectionIssue && LeftStreamerConnectionIssue)
                txt = new StringsIds(nameof(Resources.Strings.ConnectivityInfoStreamerLost));
            else if (LeftStreamerConnectionIssue)
                txt = new StringsIds(nameof(Resources.Strings.ConnectivityInfoLeftStreamerChannelLost));
            else if (RightStreamerConnectionIssue)
                txt = new StringsIds(nameof(Resources.Strings.ConnectivityInfoRightStreamerChannelLost));

            if (!string.IsNullOrEmpty(txt.Text))
                DialogViewModel.ShowDialog(new StringsIds(nameof(Resources.Strings.ConnectivityInfoTitle)),
                   txt, yOffset: 296f, DialogPlacement.Bottom, uitestid: UITestIDs.DialogBoxHiConnectionIssue);
        }

        /// <summary>
        /// A dialog is only for a drop into Empty while not charging. Staying at Empty returns
        /// null, so the dialog is not repeated on every pass.
        /// </summary>
        private IHearingInstrument GetHearingInstrumentToShowBatteriesLevelDialogFor(BatteryLevel OldLeft, BatteryLevel OldRight)
        {
            // Example: the left level falls from any higher level to Empty while not charging, so
            // HiLeft is returned. A repeat pass at Empty returns null because old and new are
            // equal.
            IHearingInstrument Hi = null;

            if ((OldLeft > LeftBatteryLevel) && LeftBatteryLevel == BatteryLevel.Empty && !LeftSideIsCharging)
            {
                Hi = HiLeft;
            }
            else if ((OldRight > RightBatteryLevel) && RightBatteryLevel == BatteryLevel.Empty && !RightSideIsCharging)
            {
                Hi = HiRight;
            }

            return Hi;
        }

        /// <summary>
        /// Once a side's dialog has been seen, it is suppressed until that side's level climbs back
        /// to Transition1 or higher. That rise re-arms the dialog but does not show it on the same
        /// call.
        /// </summary>
        private void ShowBatteriesLevelDialog(IHearingInstrument hi)
        {
            // Example: after a low dialog on the left, the level stays below Transition1 and later
            // calls return early. Once the level reaches Transition1, the flag clears and that
            // call goes on to the rechargeable or non-rechargeable dialog.
            if (LeftLowBatteryDialogSeen && (hi.Side == HearingInstrumentSide.Left))
            {
                if (LeftBatteryLevel >= BatteryLevel.Transition1)
                    LeftLowBatteryDialogSeen = false;
                else
                    return;
            }
            else if (RightLowBatteryDialogSeen && (hi.Side == HearingInstrumentSide.Right))
            {
                if (RightBatteryLevel >= BatteryLevel.Transition1)
                    RightLowBatteryDialogSeen = false;
                else
                    return;
            }

            // The aid's own charging support chooses between the two dialog kinds.
            if (hi.BatteryChargingSupported)
            {
                DoShowRechargeableBatteryLowDialog(hi);
            }
            else
            {
                DoShowNonRechargeableBatteryLowDialog(hi);
            }
        }
        /// <summary>
        /// This is reached both from the automatic drop check and from the battery commands. A tap
        /// on a side that is neither Empty-and-not-charging nor full-and-charging shows nothing.
        /// </summary>
        private void DoShowRechargeableBatteryLowDialog(IHearingInstrument hi)
        {
            // The rechargeable low dialog marks the side as seen. The full-and-charging message
            // does not, so it can appear again.
            if ((hi.Side == HearingInstrumentSide.Left && LeftBatteryLevel == BatteryLevel.Empty && !LeftSideIsCharging) ||
            (hi.Side == HearingInstrumentSide.Right && RightBatteryLevel == BatteryLevel.Empty && !RightSideIsCharging))
            {
                DialogViewModel.ShowDialog(new StringsIds(nameof(Resources.Strings.HomeBatteryLowTitle)),
                    new StringsIds((hi.Side == HearingInstrumentSide.Left) ?
                        nameof(Resources.Strings.HomeBatteryLowTextLeft) : nameof(Resources.Strings.HomeBatteryLowTextRight)),
                    uitestid: UITestIDs.DialogBoxHiBatteriesLow);
                if (hi.Side == HearingInstrumentSide.Left)
                    LeftLowBatteryDialogSeen = true;
                else
                    RightLowBatteryDialogSeen = true;

            }
            else if ((hi.Side == HearingInstrumentSide.Left && hi.IsBatteryFull && LeftSideIsCharging) ||
               (hi.Side == HearingInstrumentSide.Right && hi.IsBatteryFull && RightSideIsCharging))
            {
                DialogViewModel.ShowDialog(new StringsIds(nameof(Resources.Strings.HomeBatteryStatusTextSingle)),
                  new StringsIds(nameof(Resources.Strings.HomeBatteryStatusTitle)),
                  uitestid: UITestIDs.DialogBoxHiBatteriesLow);
            }            
        }

        /// <summary>
        /// The two blocks are independent, but the side check lets at most one of them set text.
        /// </summary>
        private void DoShowNonRechargeableBatteryLowDialog(IHearingInstrument hi)
        {
            StringsIds txt = new StringsIds();
            
            // For non-rechargeable aids the dialog is tied to the tint range, not to Empty. At
            // Empty no text is set, so no dialog is shown.
            if ((hi.Side == HearingInstrumentSide.Left) && ShouldTintBatteriesDueToLevel(LeftBatteryLevel))
            {
                txt = new StringsIds(nameof(Resources.Strings.ConnectivityBatteryStatusInfoMessageLeft));
                LeftLowBatteryDialogSeen = true;

            }
            if ((hi.Side == HearingInstrumentSide.Right) && ShouldTintBatteriesDueToLevel(RightBatteryLevel))
            {
                txt = new StringsIds(nameof(Resources.Strings.ConnectivityBatteryStatusInfoMessageRight));
                RightLowBatteryDialogSeen = true;
            }

            if (!string.IsNullOrEmpty(txt.Text))
            {
                DialogViewModel.ShowDialog(new StringsIds(nameof(Resources.Strings.ConnectivityBatteryStatusInfoTitle)),
                                              txt,
                                              new DialogButtonViewModel[] { this.BatteryDialogLearnMoreButton },
                                              yOffset: 130f,
                                              DialogPlacement.Top,
                                              uitestid: UITestIDs.DialogBoxHiBatteriesLow);
            }
        }

        /// <summary>
        /// Fire and forget from an event handler. Exceptions from the notification task are not
        /// observed here.
        /// </summary>
        private async void InvokeDoShowBatteryLowNotification()
        {
            // The task is discarded, so the melody event handler returns without waiting for the
            // permission check or the notification.
            _ = DoShowBatteryLowNotification();
        }
        private async Task DoShowBatteryLowNotification()
        {
            // Both the permission manager and the notification creation manager are resolved from
            // the IoC container at the time of use.
            var notifyService = Mvx.IoCProvider.GetSingleton<INotificationPermissionManager>();

            var hasPermissionGranted = await notifyService.CheckNotificationSettingsStatus();

            if (hasPermissionGranted)
            {
                // Uses the configuration of the current hearing system at the moment the
                // permission check completes.
                CreateBatteryLowMelodyPlayedNotification(this.hearingSystem.Configuration);
            }


        }

        /// <summary>
        /// Example: in a binaural system where neither side is at Empty, rechargeable stays false
        /// and nothing is created. Any configuration other than the three listed cases also
        /// produces nothing.
        /// </summary>
        private void CreateBatteryLowMelodyPlayedNotification(HearingSystemConfiguration configuration)
        {
            string body = Resources.Strings.WatchSystemBatteryLowNotificationBody;
            bool rechargeable = false;
            // The notification is created only when the chosen side is rechargeable. For example,
            // left only with a non-rechargeable aid produces nothing.
            switch (configuration)
            {
                case HearingSystemConfiguration.LeftOnly:
                    body = Resources.Strings.WatchSystemBatteryLowNotificationBodyLeft;
                    rechargeable = this.HiLeft.BatteryChargingSupported;
                    break;
                case HearingSystemConfiguration.RightOnly:
                    body = Resources.Strings.WatchSystemBatteryLowNotificationBodyRight;
                    rechargeable = this.HiRight.BatteryChargingSupported;
                    break;
                case HearingSystemConfiguration.Binaural:
                    // When both are Empty and only one side is rechargeable, the body names that
                    // side. Both rechargeable keeps the generic body.
                    if (LeftBatteryLevel == BatteryLevel.Empty && RightBatteryLevel == BatteryLevel.Empty)
                    {
                        body = Resources.Strings.WatchSystemBatteryLowNotificationBody;
                        rechargeable = this.HiLeft.BatteryChargingSupported || this.HiRight.BatteryChargingSupported;
                        if (this.HiLeft.BatteryChargingSupported && !this.HiRight.BatteryChargingSupported)
                        {
                            body = Resources.Strings.WatchSystemBatteryLowNotificationBodyLeft;
                        }
                        else if (!this.HiLeft.BatteryChargingSupported && this.HiRight.BatteryChargingSupported)
                        {
                            body = Resources.Strings.WatchSystemBatteryLowNotificationBodyRight;
                        }
                    }
                    else if (LeftBatteryLevel == BatteryLevel.Empty && RightBatteryLevel != BatteryLevel.Empty)
                    {
                        body = Resources.Strings.WatchSystemBatteryLowNotificationBodyLeft;
                        rechargeable = this.HiLeft.BatteryChargingSupported;
                    }
                    else if (LeftBatteryLevel != BatteryLevel.Empty && RightBatteryLevel == BatteryLevel.Empty)
                    {
                        body = Resources.Strings.WatchSystemBatteryLowNotificationBodyRight;
                        rechargeable = this.HiRight.BatteryChargingSupported;
                    }
                    break;
            }

            if (rechargeable)
            {
                // The fixed identifier is passed with the notification, together with the title
                // and the body chosen above.
                var notificationService = Mvx.IoCProvider.GetSingleton<INotificationCreationManager>();
                notificationService.CreateSimpleNotification(Resources.Strings.WatchSystemBatteryLowNotificationTitle, body, BatteryLowMelodyPlayedIdentifer);
            }
        }
        /// <summary>
        /// Waits for the handler's left-side receiver dialog.
        /// </summary>
        private async Task DoShowLeftRieDialogDialog(IHearingInstrument hi)
        {
            await _rieErrorHandler.ShowRieErrorDialog(RieErrorSide.Left);
        }

        /// <summary>
        /// Waits for the handler's right-side receiver dialog.
        /// </summary>
        private async Task DoShowRightRieDialogDialog(IHearingInstrument hi)
        {
            await _rieErrorHandler.ShowRieErrorDialog(RieErrorSide.Right);
        }

        /// <summary>
        /// Stores a one-item help group on the init arguments returned by StartNew for a new Guid.
        /// Navigation then carries only that Id to the help pager.
        /// </summary>
        private async void ShowMeHowDialog()
        {
            var state = Mvx.IoCProvider.GetSingleton<HelpViewModelStateManager>();
            HelpViewModelInitArguments initArguments = state.StartNew(Guid.NewGuid());

            HelpGroupsViewModel helpGroup = new HelpGroupsViewModel()
            {
                Header = new LabelViewModel()
                {
                    FontStyle = this.HeaderFonstyle,
                    Text = new StringsIds(nameof(Resources.Strings.BluetoothShowHowToEnableButtonText))
                },
                HelpIconImage = new IconViewModel()
                {
                    IconName = "icon_main_default_s",
                    NormalColor = SharedThemeManager.LightTheme.Element
                },
                HelpItems = new System.Collections.ObjectModel.ObservableCollection<HelpItemViewModel>()
                {
                    new HelpItemViewModel()
                    {
                        Body = new LabelViewModel()
                        {
                            FontStyle = this.BodyFonstyle,
                            Text = new StringsIds(nameof(Resources.Strings.HelpBluetoothTurnOnText))
                        },
                        Title = new LabelViewModel()
                        {
                            FontStyle = this.TitleFonstyle,
                            Text = new StringsIds(nameof(Resources.Strings.HelpBluetoothTurnOnTitle))
                        },
                        HelpVideo = new VideoViewModel(){VideoName="help_enable_bluetooth"}
                    }
                }
            };

            // The footer is created by the help group itself, with false as its argument.
            helpGroup.FooterViewModel = helpGroup.CreateFooter(false);
            initArguments.HelpGroup = helpGroup;

            await _navigationService.Navigate<HelpViewPagerViewModel, HelpViewModelInitArguments>(
                new HelpViewModelInitArguments { Id = initArguments.Id });
        }
        private void BatteryAlertHandleCancel() { }

        private void BatteryAlerthandleLearnMore() { }


        public bool ShowBluetoothSettings
        {
            get { return _showBluetoothSettings; }
            set
            {
                SetProperty(ref _showBluetoothSettings, value);
            }
        }

        private bool _showBluetoothSettings;

        /// <summary>
        /// A charging status change forces the home tab and hides the program overview, when the
        /// home view model exists.
        /// </summary>
        private void UpdateChargingStatus(object sender, EventArgs e)
        {
            // Only the home model's program overview and the selected tab change here.
            // Connectivity is not reanalysed by this event.
            if (this.MainViewModel?.Home != null)
            {
                this.MainViewModel.Home.ProgramOverviewVisible = false;
                this.MainViewModel.SelectedIndex = (int)LandingPageTabEnum.HomeTab;
            }
        }

        /// <summary>
        /// Detaching first makes repeated attach calls leave exactly one subscription per event.
        /// </summary>
        public void AttachEventHandlers()
        {
            // Detaching first makes repeated calls leave one subscription per event.
            DetachEventHandlers();
            _receiverInEarManager.RieStatusChanged += EvaluateReceiverDetectionState;
            hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
            BleManager.OnStateChanged += OnBLEStateChanged;
            ChargingManager.UpdateChargingStatusChanged += UpdateChargingStatus;

            // AttachToHearingSystem detaches the stored system again before reattaching it. After
            // DetachEventHandlers, that second detach has no effect.
            AttachToHearingSystem(hearingModel.CurrentHearingSystem);
        }

        public void DetachEventHandlers()
        {
            _receiverInEarManager.RieStatusChanged -= EvaluateReceiverDetectionState;
            hearingModel.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;
            BleManager.OnStateChanged -= OnBLEStateChanged;
            ChargingManager.UpdateChargingStatusChanged -= UpdateChargingStatus;
            // hearingSystem must be set, because its Left and Right instruments are detached.
            DetachFromHearingSystem(hearingSystem);
        }

        /// <summary>
        /// A charging-manager state other than Enabled overrides connectivity. In binaural mode,
        /// home is disabled only when both sides share the same kind of issue.
        /// </summary>
        private HomeDisableStateEnum SetHomeDisableState()
        {
            // Example: if the charging manager reports any state other than Enabled, that state is
            // returned regardless of the connection flags.
            var globalDisableState = ChargingManager.GetChargingHomeDisableState();
            if (globalDisableState != HomeDisableStateEnum.Enabled)
            {
                return globalDisableState;
            }

            switch (hearingSystem.Configuration)
            {
                case HearingSystemConfiguration.LeftOnly:
                    return ((LeftStreamerConnectionIssue || LeftConnectionIssue) ? HomeDisableStateEnum.DisabledIssue : HomeDisableStateEnum.Enabled);

                case HearingSystemConfiguration.RightOnly:
                    return ((RightStreamerConnectionIssue || RightConnectionIssue) ? HomeDisableStateEnum.DisabledIssue : HomeDisableStateEnum.Enabled);

                case HearingSystemConfiguration.Binaural:
                    // Example: a binaural system with only the left aid NotConnected stays
                    // Enabled. A lost left streamer plus a NotConnected right aid also stays
                    // Enabled, because the two issues differ in kind.
                    return ((LeftStreamerConnectionIssue && RightStreamerConnectionIssue) || (LeftConnectionIssue && RightConnectionIssue) ? HomeDisableStateEnum.DisabledIssue : HomeDisableStateEnum.Enabled);

                default:
                    return HomeDisableStateEnum.Enabled;
            }
        }

        /// <summary>
        /// The BTB checks use the per-side flags from the last pass, so the label matches that pass
        /// only when it runs after the flags are set.
        /// </summary>
        public string GetStreamerLabel(IHearingInstrument hi)
        {
            if (hi.Side == HearingInstrumentSide.Left && DookuSpecialBtbCaseLeft)
            {
                return Resources.Strings.ProgramNameBtb;
            }
            else if (hi.Side == HearingInstrumentSide.Right && DookuSpecialBtbCaseRight)
            {
                return Resources.Strings.ProgramNameBtb;
            }
            else if (hi.HasStreamerMixedIn)
            {
                // The source is looked up by the slot index of the aid with the best state, not
                // necessarily the aid passed in.
                var source = hi.StreamSources.FirstOrDefault(x => x.ProgramSlot.Equals(hearingSystem.GetHearingInstrumentWithBestAvailableState().CurrentStreamSourceSlotIndex));
                // Slot index 6 takes its name from the active Auracast stream, with a fixed
                // fallback when none is active.
                if (hi.CurrentStreamSourceSlotIndex == 6)
                {
                    var activeAuracastChannel = AuracastManager?.ActiveStream;
                    if(activeAuracastChannel == null)
                    {
                        return "Auracast";
                    }
                    else
                    {
                        return activeAuracastChannel.Name;
                    }                    
                }
                else
                {
                    // Returns null when no stream source matches the slot index.
                    return source?.Name;
                }
                
            }
            else
            {
                // With no BTB case and no mixed-in streamer, the selected program's name is used.
                return hi.SelectedProgram.Name;
            }
        }

        /// <summary>
        /// Example: an aid on platform D or later in the Supported mix-in state returns BTBImage,
        /// even when its program category is Auto.
        /// </summary>
        public string GetStreamerImage(IHearingInstrument hi, IProgram program)
        {

            // The checks run in order, so BTB mix-in and the BTB or phone program index take
            // precedence over program category.
            if (hi.Info.ProductInfo.Platform >= ProductInformationPlatform.D && hi.MixInSupported && hi.MixInState == HIMixInState.Supported)
            {
                return BTBImage;
            }
            else if (hi.SelectedProgramIndex == ProgramIndex.BtbProgram)
            {
                return BTBImage;
            }
            else if (hi.SelectedProgramIndex == ProgramIndex.PhoneProgram)
            {
                return PhoneIconImage;
            }
            else if (program.Category == ProgramCategory.Auto)
            {
                return DAIImage;
            }
            else if (program.Category == ProgramCategory.Coil)
            {
                return CoilImage;
            }
            else if (program.UnifiedEnvironmentId == (uint)GnProgramScenarios.MiniMic)
            {
                return MiniMicImage;
            }
            else if (hi.HasStreamerMixedIn)
            {
                // The slot check runs before the null check. Slot index 6 therefore returns the
                // Auracast icon even when no source matches.
                var source = hi.StreamSources.FirstOrDefault(x => x.ProgramSlot.Equals(hearingSystem.GetHearingInstrumentWithBestAvailableState().CurrentStreamSourceSlotIndex));
                if (hi.CurrentStreamSourceSlotIndex == 6)
                {
                    return AuracastIconImage;
                }

                // An unresolved mixed-in source returns an empty image name.
                if (source == null)
                {
                    return string.Empty;
                }
                else
                {
                    // Telecoil sources and sources whose proximity accessory type is Dai or
                    // IhaTelecoil get the streamer image. Every other resolved source gets the
                    // mini microphone image.
                    if (source?.Category == ProgramCategory.Telecoil
                        || (source?.ProximityAccessoryCategory == ProgramAccessoryType.Dai
                        || source?.ProximityAccessoryCategory == ProgramAccessoryType.IhaTelecoil))
                    {
                        return StreamerImage;
                    }
                    else
                    {
                        return MiniMicImage;
                    }
                }

            }
            else
            {
                return StreamerImage;
            }
        }

        private void ProcessCentralStreamerBatteryIndicator()
        {
            // Uses the aid with the best available state, not the aid chosen for the centre tile.
            var hi = hearingSystem.GetHearingInstrumentWithBestAvailableState();

            // This uses the best-state aid's own slot index. If no source matches, the battery
            // indicator is left unchanged.
            var source = hi.StreamSources.FirstOrDefault(x => x.ProgramSlot.Equals(hi.CurrentStreamSourceSlotIndex));
            if (source == null)
            {
                return;
            }

            // The indicator counts as connected only when the source reports a battery. The raw
            // level is cast straight to BatteryLevel.
            CenterStreamerBatteryLevel.IsConnected = CenterStreamerHasBattery = source.HasBattery == true;
            // Only the level is cast. CenterStreamerHasBattery and IsConnected share the same
            // HasBattery result.
            CenterStreamerBatteryLevel.BatteryLevel = (BatteryLevel)source.BatteryLevel;
        }

        /// <summary>
        /// These are fixed automation identifiers that the view attaches to its elements.
        /// </summary>
        public string LeftHearingInstrumentImageId => UITestIDs.StatusTab_Connectivity_LeftHearingInstrumentImageId;
        public string RightHearingInsturmentImageId => UITestIDs.StatusTab_Connectivity_RightHearingInstrumentImageId;
        public string LeftConnectionImageId => UITestIDs.StatusTab_Connectivity_LeftConnectionImageId;
        public string RightConnectionImageId => UITestIDs.StatusTab_Connectivity_RightConnectionImageId;
        public string CenterStreamerChargingViewId => "TODO_ADD_TEST_ID_FOR_CenterStreamerChargingViewId";
        public string LeftHearingInstrumentChargingViewId => UITestIDs.StatusTab_Connectivity_LeftHearingInstrumentChargingView;
        public string RightHearingInstrumentChargingViewId => UITestIDs.StatusTab_Connectivity_RightHearingInstrumentChargingView;
        public string CenterStreamerImageId => UITestIDs.StatusTab_Connectivity_CenterStreamerImageId;
        public string LeftStreamerConnectionImageId => UITestIDs.StatusTab_Connectivity_LeftStreamerConnectionImageId;
        public string RightStreamerConnectionImageId => UITestIDs.StatusTab_Connectivity_RightStreamerConnectionImageId;
        public string LeftHIConnectionPulseImageId => UITestIDs.StatusTab_Connectivity_LeftHIConnectionPulseImageId;
        public string RightHIConnectionPulseImageId => UITestIDs.StatusTab_Connectivity_RightHIConnectionPulseImageId;
    }
}
