/*
 * Builds a test panel that reads and drives the simulated state of the left and right hearing
 * instruments of the current hearing system. Each toggle command goes to a helper that finds the
 * instrument by side, casts it to HearingInstrument, and calls one of its setters. The instrument
 * then raises PropertyChanged, and the view model rebuilds the fixed setting rows and re-raises
 * every bound property. The constructor must create the commands, attach to the hearing system,
 * and fill the row lists, in that order, before the first rebuild. RSSI events are handled only
 * between BecomeActive and BecomeInactive, or after a hearing-system change, until the view is
 * destroyed.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

using CyveZo.App.Accessory;
using CyveZo.App.Common;
using CyveZo.App.Model;

using Gandalf.Classes;
using Gandalf.ViewModels.TestPage;

namespace Gandalf.ViewModels
{
    public class TestPage1ViewModel : MvxViewModel
    {

        #region HI models

        /// <summary>
        /// Resolved once as an IoC singleton in the constructor. It supplies DemoMode,
        /// RunningOnDroid, the current hearing system and the event that reports when that system
        /// changes.
        /// </summary>
        private IHearingModel _hearingModel;

        /// <summary>
        /// Reassigned only by AttachToHearingSystem. Every Set and Toggle helper looks up its
        /// instrument here through InstrumentForSide.
        /// </summary>
        private IHearingSystem hearingSystem;
        /// <summary>
        /// Assigned in the constructor after the hearing system is attached. The RieErrorDetected
        /// flags and SetRieInitialState read its CurrentRieStatus.
        /// </summary>
        private ReceiverInEar.IReceiverInEarManager _rieManager;
        /// <summary>
        /// Cached copies of hearingSystem.Left and Right used by the getters. StopSubscriptions
        /// unsubscribes through these fields, so it must run while they still point at the
        /// instruments that were subscribed.
        /// </summary>
        private IHearingInstrument hiLeft;
        private IHearingInstrument hiRight;

        #endregion
        
        // Use to track the last RSSI update
        private RSSIInfo rssiInfoLeft;
        
        // Use to track the last RSSI update
        private RSSIInfo rssiInfoRight;

        #region properties

        
        /// <summary>
        /// Read live from the model on every access. Most rows are enabled only when this is true,
        /// while RSSI is available only when it is false.
        /// </summary>
        public Boolean DemoMode { get { return _hearingModel.DemoMode; } }

        
        /// <summary>
        /// The four state flags per side compare against one state each, so at most one is true. If
        /// State holds some other value, all four are false.
        /// </summary>
        public Boolean HIStateNotUsedLeft { get { return hiLeft.State == HearingInstrumentState.NotUsed; } }

        public Boolean HIStateNotUsedRight { get { return hiRight.State == HearingInstrumentState.NotUsed; } }

        public Boolean HIStatePairedLeft { get { return hiLeft.State == HearingInstrumentState.Paired; } }

        public Boolean HIStatePairedRight { get { return hiRight.State == HearingInstrumentState.Paired; } }

        public Boolean HIStateConnectingLeft { get { return hiLeft.State == HearingInstrumentState.Connecting; } }

        public Boolean HIStateConnectingRight { get { return hiRight.State == HearingInstrumentState.Connecting; } }

        public Boolean HIStateConnectedLeft { get { return hiLeft.State == HearingInstrumentState.Connected; } }

        public Boolean HIStateConnectedRight { get { return hiRight.State == HearingInstrumentState.Connected; } }


        /// <summary>
        /// Combines demo mode with a connected instrument. This gates the battery toggle row and,
        /// through the flags below, the device rows.
        /// </summary>
        public Boolean DemoModeHIConnectedLeft { get { return DemoMode && HIStateConnectedLeft; } }

        public Boolean DemoModeHIConnectedRight { get { return DemoMode && HIStateConnectedRight; } }

        
        /// <summary>
        /// 10 is the highest entry in TestBatteryLevels (1 to 10) and the value ToggleBatteryStatus
        /// switches to, so this flag marks the top of that toggle.
        /// </summary>
        public Boolean BatteryLevelMaxLeft { get { return hiLeft.BatteryLevel == 10; } }

        public Boolean BatteryLevelMaxRight { get { return hiRight.BatteryLevel == 10; } }

        
        public Boolean IsRechargeableLeft { get { return hiLeft.BatteryChargingSupported; } }

        public Boolean IsRechargeableRight { get { return hiRight.BatteryChargingSupported; } }

        
        public Int32 BatteryLevelLeft { get { return hiLeft.BatteryLevel; } }

        public Int32 BatteryLevelRight { get { return hiRight.BatteryLevel; } }
        

        /// <summary>
        /// Only the Charging state counts as true; any other charging state reads as false.
        /// </summary>
        public Boolean IsChargingLeft { get { return hiLeft.BatteryChargingState == HIBatteryChargingState.Charging; } }

        public Boolean IsChargingRight { get { return hiRight.BatteryChargingState == HIBatteryChargingState.Charging; } }

        /// <summary>
        /// Also enables the battery-level spinner row, so the level can be picked only in demo mode
        /// on an instrument that supports charging.
        /// </summary>
        public Boolean IsChargingLeftEnabled { get { return DemoMode && hiLeft.BatteryChargingSupported; } }

        public Boolean IsChargingRightEnabled { get { return DemoMode && hiRight.BatteryChargingSupported; } }
        
        //Rssi
        public Boolean RSSIAvailableLeft { get { return !DemoMode && (HIStateConnectingLeft || HIStateConnectedLeft); } }
        /// <summary>
        /// Like the left flag, RSSI counts as available only outside demo mode and while the
        /// instrument is connecting or connected. In any other case the RSSI text reads N/A.
        /// </summary>
        public Boolean RSSIAvailableRight { get { return !DemoMode && (HIStateConnectingRight || HIStateConnectedRight); } }

        /// <summary>
        /// Computed on every read from the cached RSSI info. OnRSSIUpdate raises the matching
        /// change so bindings read it again.
        /// </summary>
        public String RSSICurrentValuedBLeft { get { return GetRSSICurrentValuedB(HearingInstrumentSide.Left); } }
        public String RSSICurrentValuedBRight { get { return GetRSSICurrentValuedB(HearingInstrumentSide.Right); } }

        
        /// <summary>
        /// True only in demo mode with a connected instrument whose selected program is 2, 3 or 5.
        /// For example, a connected demo instrument on Program3 gives true, and on Program1 gives
        /// false. This matches the programs ToggleHasDevice can change.
        /// </summary>
        public Boolean HasDeviceAdjustmentAllowedLeft { get { return DemoModeHIConnectedLeft && IsProgramWithConfigurableDevice(hiLeft.SelectedProgramIndex); } }

        public Boolean HasDeviceAdjustmentAllowedRight { get { return DemoModeHIConnectedRight && IsProgramWithConfigurableDevice(hiRight.SelectedProgramIndex); } }

        public Boolean HasDeviceLeft { get { return hiLeft.HasDevice; } }

        public Boolean HasDeviceRight { get { return hiRight.HasDevice; } }

        /// <summary>
        /// Reads SelectedProgram.Category only after the connected-in-demo check passes. It enables
        /// the companion-device Connected toggle only for Streamer programs.
        /// </summary>
        public Boolean DemoModeHIConnectedHasStreamerDeviceLeft { get { return DemoModeHIConnectedLeft && hiLeft.SelectedProgram.Category == ProgramCategory.Streamer; } }
        
        public Boolean DemoModeHIConnectedHasStreamerDeviceRight { get { return DemoModeHIConnectedRight && hiRight.SelectedProgram.Category == ProgramCategory.Streamer; } }


        #region Companion device Connected state

        /// <summary>
        /// Read straight from the instrument. ToggleHasDevice raises both sides of this property
        /// after changing a program category.
        /// </summary>
        public Boolean IsDeviceConnectedLeft { get { return hiLeft.IsDeviceConnected; } }

        public Boolean IsDeviceConnectedRight { get { return hiRight.IsDeviceConnected; } }
        
        #endregion

        #region iPhone Mixin state
        
        /// <summary>
        /// Both the iPhone and BTB flags read the single MixInState value, so at most one of them
        /// can be true per side.
        /// </summary>
        public Boolean IsiPhoneMixInLeft { get { return hiLeft.MixInState == HIMixInState.PhoneMic; } }

        public Boolean IsiPhoneMixInRight { get { return hiRight.MixInState == HIMixInState.PhoneMic; } }

        /// <summary>
        /// Always false when the model reports it is running on Android. Otherwise it needs demo
        /// mode and mix-in support.
        /// </summary>
        public Boolean IsiPhoneMixInLeftEnabled
        {
            get {
                if (_hearingModel.RunningOnDroid)
                {
                    return false;
                }
                return DemoMode && hiLeft.MixInSupported;
                }
        }
        
        public Boolean IsiPhoneMixInRightEnabled
        {
            get {
                if (_hearingModel.RunningOnDroid)
                {
                    return false;
                }
                return DemoMode && hiRight.MixInSupported;
            }
        }
        
        #endregion

        #region Battery
        
        /// <summary>
        /// String wrapper for the spinner. The setter parses with Convert.ToByte: "7" sets level 7,
        /// a null string gives 0, "abc" throws FormatException and "300" throws OverflowException.
        /// It then writes the level to the instrument and raises its own change.
        /// </summary>
        public String SelectedRightBatteryLevel
        {
            get { return hiRight.BatteryLevel.ToString(); }
            set
            {
                SetBatteryStatus(HearingInstrumentSide.Right, Convert.ToByte(value));
                RaisePropertyChanged(() => SelectedRightBatteryLevel);
            }
        }

        /// <summary>
        /// Left-side twin of SelectedRightBatteryLevel, with the same parsing and exceptions.
        /// </summary>
        public String SelectedLeftBatteryLevel
        {
            get { return hiLeft.BatteryLevel.ToString(); }
            set
            {
                SetBatteryStatus(HearingInstrumentSide.Left, Convert.ToByte(value));
                RaisePropertyChanged(() => SelectedLeftBatteryLevel);
            }
        }
        #endregion

        #region BTB Mixin state
    /// <summary>
    /// True only for BTBMic. PhoneMic or Off reads as false.
    /// </summary>
    public Boolean IsBTBMixInLeft { get { return hiLeft.MixInState == HIMixInState.BTBMic; } }

    public Boolean IsBTBMixInRight { get { return hiRight.MixInState == HIMixInState.BTBMic; } }

    /// <summary>
    /// Unlike the iPhone variant, this has no Android check. It is enabled by demo mode plus mix-in
    /// support alone.
    /// </summary>
    public Boolean IsBTBMixInLeftEnabled
    {
        get { return DemoMode && hiLeft.MixInSupported; }
    }

    public Boolean IsBTBMixInRightEnabled
    {
        get { return DemoMode && hiRight.MixInSupported; }
    }
    #endregion
        /// <summary>
        /// Pairing flags are read straight from each instrument and flipped by the
        /// ToggleIsRemoteControlPaired and ToggleIsBTBPaired helpers.
        /// </summary>
        public Boolean IsRemoteControlPairedLeft { get { return hiLeft.IsRemoteControlPaired; } }

        public Boolean IsRemoteControlPairedRight { get { return hiRight.IsRemoteControlPaired; } }

        public Boolean IsBTBPairedLeft { get { return hiLeft.IsBTBPaired; } }

        public Boolean IsBTBPairedRight { get { return hiRight.IsBTBPaired; } }

        #region Receiver Detection

        /// <summary>
        /// Reads the shared receiver manager, not the instrument. The side matches when HiSide is
        /// Left or Both and ErrorState is NotOk. For example, HiSide Both with NotOk makes both
        /// sides true, and HiSide Right with NotOk makes only the right side true.
        /// </summary>
        public Boolean RieErrorDetectedLeft
        {
            get { return (_rieManager.CurrentRieStatus.HiSide == RieErrorSide.Both || _rieManager.CurrentRieStatus.HiSide == RieErrorSide.Left) && _rieManager.CurrentRieStatus.ErrorState == RieErrorState.NotOk; }
        }

        public Boolean RieErrorDetectedRight
        {
            get { return (_rieManager.CurrentRieStatus.HiSide == RieErrorSide.Both || _rieManager.CurrentRieStatus.HiSide == RieErrorSide.Right) && _rieManager.CurrentRieStatus.ErrorState == RieErrorState.NotOk; }
        }

        #endregion

        #region Command properties

        /// <summary>
        /// Commands come in left/right pairs. They are created in the constructor and handed to the
        /// row view models by ReCreateHISettingLists; the private setters keep those references
        /// stable.
        /// </summary>
        public MvxCommand OnNotUsedHISwitchLeftToggleCommand { get; private set; }

        public MvxCommand OnNotUsedHISwitchRightToggleCommand { get; private set; }

        public MvxCommand OnPairedHISwitchLeftToggleCommand { get; private set; }

        public MvxCommand OnPairedHISwitchRightToggleCommand { get; private set; }

        public MvxCommand OnConnectingHISwitchLeftToggleCommand { get; private set; }

        public MvxCommand OnConnectingHISwitchRightToggleCommand { get; private set; }

        public MvxCommand OnConnectedHISwitchLeftToggleCommand { get; private set; }

        public MvxCommand OnConnectedHISwitchRightToggleCommand { get; private set; }

        public MvxCommand OnBatterySwitchLeftToggleCommand { get; private set; }

        public MvxCommand OnBatterySwitchRightToggleCommand { get; private set; }

        /// <summary>
        /// Carries the spinner's selected string, one of the TestBatteryLevels entries, into
        /// SelectedBatteryLevel.
        /// </summary>
        public MvxCommand<String> OnBatteryLevelSelectLeftCommand { get; private set; }

        public MvxCommand<String> OnBatteryLevelSelectRightCommand { get; private set; }

        public MvxCommand OnSetBatterySwitchLeftToggleCommand { get; private set; }

        public MvxCommand OnSetBatterySwitchRightToggleCommand { get; private set; }

        public MvxCommand OnChargingLeftToggleCommand { get; private set; }

        public MvxCommand OnChargingRightToggleCommand { get; private set; }

        public MvxCommand OnHasDeviceSwitchLeftToggleCommand { get; private set; }

        public MvxCommand OnHasDeviceSwitchRightToggleCommand { get; private set; }

        public MvxCommand OnIsDeviceConnectedSwitchLeftToggleCommand { get; private set; }

        public MvxCommand OnIsDeviceConnectedSwitchRightToggleCommand { get; private set; }

        public MvxCommand OniPhoneMixInLeftToggleCommand { get; private set; }

        public MvxCommand OniPhoneMixInRightToggleCommand { get; private set; }
        public MvxCommand OnBTBMixInLeftToggleCommand { get; private set; }

        public MvxCommand OnBTBMixInRightToggleCommand { get; private set; }

        public MvxCommand OnIsRemoteControlPairedSwitchLeftToggleCommand { get; private set; }

        public MvxCommand OnIsRemoteControlPairedSwitchRightToggleCommand { get; private set; }

        public MvxCommand OnIsBTBPairedSwitchLeftToggleCommand { get; private set; }

        public MvxCommand OnIsBTBPairedSwitchRightToggleCommand { get; private set; }

        public MvxCommand OnIsRechargeableLeftSwitchToggleCommand { get; private set; }

        public MvxCommand OnIsRechargeableRightSwitchToggleCommand { get; private set; }

        public MvxCommand OnRieErrorDetectedLeftSwitchToggleCommand { get; private set; }

        public MvxCommand OnRieErrorDetectedRightSwitchToggleCommand { get; private set; }

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// The order matters. Commands must exist before rows receive them, the hearing system must
        /// be attached before SetRieInitialState reads it, and SetupLists must fill the lists
        /// before ReCreateHISettingLists indexes into them.
        /// </summary>
        public TestPage1ViewModel()
        {
            #region Commands

            // These four state commands simply set that state. The Connecting pair also sets a
            // fixed progress.
            OnNotUsedHISwitchLeftToggleCommand = new MvxCommand(() => SetHearingInstrumentState(HearingInstrumentSide.Left, HearingInstrumentState.NotUsed));
            OnNotUsedHISwitchRightToggleCommand = new MvxCommand(() => SetHearingInstrumentState(HearingInstrumentSide.Right, HearingInstrumentState.NotUsed));

            OnPairedHISwitchLeftToggleCommand = new MvxCommand(() => SetHearingInstrumentState(HearingInstrumentSide.Left, HearingInstrumentState.Paired));
            OnPairedHISwitchRightToggleCommand = new MvxCommand(() => SetHearingInstrumentState(HearingInstrumentSide.Right, HearingInstrumentState.Paired));

            // Sets the state first, then a connecting progress of 0.5, so a simulated connecting
            // instrument shows a half-finished bar.
            OnConnectingHISwitchLeftToggleCommand = new MvxCommand(() => { SetHearingInstrumentState(HearingInstrumentSide.Left, HearingInstrumentState.Connecting); SetHearingInstrumentConnectingProgress(HearingInstrumentSide.Left, 0.5); });
            OnConnectingHISwitchRightToggleCommand = new MvxCommand(() => { SetHearingInstrumentState(HearingInstrumentSide.Right, HearingInstrumentState.Connecting); SetHearingInstrumentConnectingProgress(HearingInstrumentSide.Right, 0.5); });

            OnConnectedHISwitchLeftToggleCommand = new MvxCommand(() => SetHearingInstrumentState(HearingInstrumentSide.Left, HearingInstrumentState.Connected));
            OnConnectedHISwitchRightToggleCommand = new MvxCommand(() => SetHearingInstrumentState(HearingInstrumentSide.Right, HearingInstrumentState.Connected));
            

            OnBatterySwitchLeftToggleCommand = new MvxCommand(() => ToggleBatteryStatus(HearingInstrumentSide.Left));
            OnBatterySwitchRightToggleCommand = new MvxCommand(() => ToggleBatteryStatus(HearingInstrumentSide.Right));
            // Spinner commands go through the Selected*BatteryLevel property setters, so they
            // parse and raise like a direct binding.
            OnBatteryLevelSelectLeftCommand = new MvxCommand<String>((i) => SelectedBatteryLevel(HearingInstrumentSide.Left, i));
            OnBatteryLevelSelectRightCommand = new MvxCommand<String>((i) => SelectedBatteryLevel(HearingInstrumentSide.Right, i));

            OnChargingLeftToggleCommand = new MvxCommand(() => ToggleChargingState(HearingInstrumentSide.Left));
            OnChargingRightToggleCommand = new MvxCommand(() => ToggleChargingState(HearingInstrumentSide.Right));

            OnHasDeviceSwitchLeftToggleCommand = new MvxCommand(() => ToggleHasDevice(HearingInstrumentSide.Left));
            OnHasDeviceSwitchRightToggleCommand = new MvxCommand(() => ToggleHasDevice(HearingInstrumentSide.Right));
            OnIsDeviceConnectedSwitchLeftToggleCommand = new MvxCommand(() => ToggleIsDeviceConnected(HearingInstrumentSide.Left));
            OnIsDeviceConnectedSwitchRightToggleCommand = new MvxCommand(() => ToggleIsDeviceConnected(HearingInstrumentSide.Right));

            OniPhoneMixInLeftToggleCommand = new MvxCommand(() => ToggleiPhoneMixInState(HearingInstrumentSide.Left));
            OniPhoneMixInRightToggleCommand = new MvxCommand(() => ToggleiPhoneMixInState(HearingInstrumentSide.Right));
          OnBTBMixInLeftToggleCommand = new MvxCommand(() => ToggleBTBMixInState(HearingInstrumentSide.Left));
          OnBTBMixInRightToggleCommand = new MvxCommand(() => ToggleBTBMixInState(HearingInstrumentSide.Right));

            OnIsRemoteControlPairedSwitchLeftToggleCommand = new MvxCommand(() => ToggleIsRemoteControlPaired(HearingInstrumentSide.Left));
            OnIsRemoteControlPairedSwitchRightToggleCommand = new MvxCommand(() => ToggleIsRemoteControlPaired(HearingInstrumentSide.Right));

            OnIsBTBPairedSwitchLeftToggleCommand = new MvxCommand(() => ToggleIsBTBPaired(HearingInstrumentSide.Left));
            OnIsBTBPairedSwitchRightToggleCommand = new MvxCommand(() => ToggleIsBTBPaired(HearingInstrumentSide.Right));

            OnIsRechargeableLeftSwitchToggleCommand = new MvxCommand(() => ToggleRechargeable(HearingInstrumentSide.Left));
            OnIsRechargeableRightSwitchToggleCommand = new MvxCommand(() => ToggleRechargeable(HearingInstrumentSide.Right));

            OnRieErrorDetectedLeftSwitchToggleCommand = new MvxCommand(() => ToggleRieErrorDetected(HearingInstrumentSide.Left));
            OnRieErrorDetectedRightSwitchToggleCommand = new MvxCommand(() => ToggleRieErrorDetected(HearingInstrumentSide.Right));
            #endregion
            
            _hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
            _hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
            // Attaching sets hearingSystem, hiLeft and hiRight and subscribes to instrument
            // property changes. RSSI events are not subscribed here.
            AttachToHearingSystem(_hearingModel.CurrentHearingSystem);
            
            _rieManager = Mvx.IoCProvider.GetSingleton<ReceiverInEar.IReceiverInEarManager>();
            // Needs both _rieManager, assigned just above, and hearingSystem, set by the attach
            // step.
            SetRieInitialState();

            
            // Creates the row objects once. ReCreateHISettingLists then fills them using fixed
            // indexes, so it must come second.
            SetupLists();
            ReCreateHISettingLists();
        }

        /// <summary>
        /// Finalizer that repeats the cleanup done by ViewDestroy, unhooking RSSI and property
        /// handlers from the currently attached instruments.
        /// </summary>
        ~TestPage1ViewModel()
        {
            StopSubscriptions();
            DetachFromHearingSystem(hearingSystem);
        }

        /// <summary>
        /// Stops RSSI handling while hiLeft and hiRight still refer to the old instruments,
        /// detaches from the old system, attaches to the new one, and then restarts RSSI handling
        /// on the new instruments.
        /// </summary>
        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            StopSubscriptions();
            DetachFromHearingSystem(oldHearingSystem);
            AttachToHearingSystem(newHearingSystem);
            StartSubscriptions();
        }

        /// <summary>
        /// Cleanup runs only when viewFinishing is true. Otherwise the handlers stay attached. The
        /// base call runs in both cases.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                _hearingModel.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;
                StopSubscriptions();
                DetachFromHearingSystem(hearingSystem);
            }
            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Called once from the constructor. For each side whose HiSide value is that side, None or
        /// Both, and only when ErrorState is Ok, it writes that side's OK receiver state into the
        /// instrument. For example, HiSide Left with Ok writes only the left array.
        /// </summary>
        private void SetRieInitialState()
        {
            if (_rieManager.CurrentRieStatus.HiSide == RieErrorSide.Right || _rieManager.CurrentRieStatus.HiSide == RieErrorSide.None || _rieManager.CurrentRieStatus.HiSide == RieErrorSide.Both)
            {
                if (_rieManager.CurrentRieStatus.ErrorState == RieErrorState.Ok)
                {
                    // This local hides the field and holds the concrete HearingInstrument, which
                    // is needed for SetReceiverInEarState.
                    var hiRight = hearingSystem.InstrumentForSide(HearingInstrumentSide.Right) as HearingInstrument;
                    hiRight.SetReceiverInEarState(RightRieOK);
                }
            }

            if (_rieManager.CurrentRieStatus.HiSide == RieErrorSide.Left || _rieManager.CurrentRieStatus.HiSide == RieErrorSide.None || _rieManager.CurrentRieStatus.HiSide == RieErrorSide.Both)
            {
                if (_rieManager.CurrentRieStatus.ErrorState == RieErrorState.Ok)
                {
                    var hiLeft = hearingSystem.InstrumentForSide(HearingInstrumentSide.Left) as HearingInstrument;
                    hiLeft.SetReceiverInEarState(LeftRieOK);
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Filled once by SetupLists with "1" to "10". Both battery spinners share this one
        /// collection.
        /// </summary>
        public ObservableCollection<String> TestBatteryLevels { get; private set; } = new ObservableCollection<String>();

        /// <summary>
        /// Six named sections are added by SetupLists. Each wraps one of the row collections below.
        /// </summary>
        public ObservableCollection<HISettingSectionViewModel> HISettingSections { get; set; } = new ObservableCollection<HISettingSectionViewModel>();
        
        #region Lists
        
        /// <summary>
        /// These collection instances are never replaced after construction. ReCreateHISettingLists
        /// changes the row objects they already hold.
        /// </summary>
        public ObservableCollection<HISettingItemViewModel> HISettings { get; set; } = new ObservableCollection<HISettingItemViewModel>();
        public ObservableCollection<HISettingItemViewModel> HIBatterySettings { get; set; } = new ObservableCollection<HISettingItemViewModel>();
        public ObservableCollection<HISettingItemViewModel> HIDeviceSettings { get; set; } = new ObservableCollection<HISettingItemViewModel>();
        public ObservableCollection<HISettingItemViewModel> HIMixInSettings { get; set; } = new ObservableCollection<HISettingItemViewModel>();
        public ObservableCollection<HISettingItemViewModel> HIAccessorySettings { get; set; } = new ObservableCollection<HISettingItemViewModel>();
        public ObservableCollection<HISettingItemViewModel> HIRieSettings { get; set; } = new ObservableCollection<HISettingItemViewModel>();

        #endregion

        #region Rie Test states

        /// <summary>
        /// Each array is passed whole to SetReceiverInEarState. The OK arrays are used at startup
        /// and to clear an error, and the NotOK arrays to raise one.
        /// </summary>
        private readonly Byte[] RightRieOK = { 0x01, 0x07, 0x10, 0x00, 0x01, 0x02, 0x00, 0x00, 0xa0, 0x82, 0xf7, 0x76, 0x00, 0x00, 0x81, 0x78, 0x10, 0x00, 0x01, 0x02, 0x00, 0x00, 0xa0, 0x82, 0xf7, 0x76, 0x00, 0x00, 0x81, 0x78 };
        private readonly Byte[] LeftRieOK = { 0x01, 0x07, 0x10, 0x01, 0x01, 0x02, 0x00, 0x00, 0xa0, 0xe3, 0xf6, 0x76, 0x00, 0x00, 0x81, 0x41, 0x10, 0x01, 0x01, 0x02, 0x00, 0x00, 0xa0, 0xe3, 0xf6, 0x76, 0x00, 0x00, 0x81, 0x41 };

        private readonly Byte[] RightRieNotOK = { 0x01, 0x06, 0x10, 0x00, 0x01, 0x02, 0x00, 0x00, 0xa0, 0x82, 0xf7, 0x76, 0x00, 0x00, 0x81, 0x78, 0x10, 0x00, 0x01, 0x02, 0x00, 0x00, 0xa0, 0x82, 0xf7, 0x76, 0x00, 0x00, 0x81, 0x78 };
        private readonly Byte[] LeftRieNotOK = { 0x01, 0x06, 0x10, 0x01, 0x01, 0x02, 0x00, 0x00, 0xa0, 0xe3, 0xf6, 0x76, 0x00, 0x00, 0x81, 0x41, 0x10, 0x01, 0x01, 0x02, 0x00, 0x00, 0xa0, 0xe3, 0xf6, 0x76, 0x00, 0x00, 0x81, 0x41 };
        #endregion

        // Set attributes in the model to reflect
        // new view model for current hearing system
        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            // Stores the new system and caches its Left and Right instruments for the property
            // getters.
            hearingSystem = newHearingSystem;
            hiLeft = hearingSystem.Left;
            hiRight = hearingSystem.Right;

            // Any change on either instrument reaches HearingInstrumentPropertyChanged, which
            // filters by property name.
            hiLeft.PropertyChanged += HearingInstrumentPropertyChanged;
            hiRight.PropertyChanged += HearingInstrumentPropertyChanged;

            // Every binding reads again because every getter now reads different instruments.
            this.RaiseAllPropertiesChanged();
        }
        
        // Remove any references to the previous current hearing system
        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            // Uses the passed system rather than the fields. This lets
            // OnCurrentHearingSystemChanged detach the old system before the fields are
            // reassigned.
            oldHearingSystem.Left.PropertyChanged -= HearingInstrumentPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= HearingInstrumentPropertyChanged;
        }
        
        /// <summary>
        /// C# events keep duplicate handlers. Two calls without a StopSubscriptions in between
        /// deliver each RSSI update twice, and one removal takes away only one copy.
        /// </summary>
        private void StartSubscriptions()
        {
            hiLeft.RSSIUpdated += OnRSSIUpdate;
            hiRight.RSSIUpdated += OnRSSIUpdate;
        }
        
        /// <summary>
        /// Removes handlers from whatever hiLeft and hiRight refer to at this moment.
        /// </summary>
        private void StopSubscriptions()
        {
            hiLeft.RSSIUpdated -= OnRSSIUpdate;
            hiRight.RSSIUpdated -= OnRSSIUpdate;
        }
        
        /// <summary>
        /// This is used by outside sources to tell the ViewModel user has selected view.
        /// </summary>
        public void BecomeActive()
        {
            // Entry point for RSSI handling. The cached RSSI info fields change only while
            // handlers are attached.
            StartSubscriptions();
        }

        /// <summary>
        /// Stops RSSI handling. The last cached RSSI values stay and still show while RSSI counts
        /// as available.
        /// </summary>
        public void BecomeInactive()
        {
            StopSubscriptions();
        }

        /// <summary>
        /// Runs for every property change on either instrument. Only the names listed below trigger
        /// a full rebuild.
        /// </summary>
        private void HearingInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var hi = sender as IHearingInstrument;
            // Names come from property expressions except MixInState, which is matched as a
            // literal string. Other properties, such as connecting progress, do not rebuild the
            // rows.
            if (e.PropertyName == PropertyUtility.GetPropertyName<HearingInstrumentState>(() => hi.State) ||
                e.PropertyName == PropertyUtility.GetPropertyName<Byte>(() => hi.BatteryLevel) ||
                e.PropertyName == PropertyUtility.GetPropertyName<HIBatteryChargingState>(() => hi.BatteryChargingState) 
                || e.PropertyName == PropertyUtility.GetPropertyName<Boolean>(() => hi.IsDeviceConnected)
                || e.PropertyName == "MixInState" 
                || e.PropertyName == PropertyUtility.GetPropertyName<Boolean>(() => hi.IsRemoteControlPaired)
                || e.PropertyName == PropertyUtility.GetPropertyName<HearingInstrumentInfo>(() => hi.Info)
                || e.PropertyName == PropertyUtility.GetPropertyName<Boolean>(() => hi.IsBTBPaired))
            {
                // The rows are rebuilt first so the row view models hold current values, then
                // every view model property is raised.
                ReCreateHISettingLists();
                this.RaiseAllPropertiesChanged();
            }
        }
        
        /// <summary>
        /// Stores the event's RSSI info for one side and raises only that side's text property,
        /// with no row rebuild.
        /// </summary>
        private void OnRSSIUpdate(Object sender, RssiUpdatedEventArgs e)
        {
            // Any side other than Left falls into the right-side branch.
            if ((sender as IHearingInstrument).Side == HearingInstrumentSide.Left)
            {
                rssiInfoLeft = e.RSSIInfo;
                RaisePropertyChanged(() => RSSICurrentValuedBLeft);
            }
            else
            {
                rssiInfoRight = e.RSSIInfo;
                RaisePropertyChanged(() => RSSICurrentValuedBRight);
            }
        }

        /// <summary>
        /// Programs 2, 3 and 5 are the only ones ToggleHasDevice changes, so the Has Device switch
        /// is enabled only for them.
        /// </summary>
        private static Boolean IsProgramWithConfigurableDevice(ProgramIndex programIndex)
        {
            return (programIndex == ProgramIndex.Program2 || programIndex == ProgramIndex.Program3 || programIndex == ProgramIndex.Program5);
        }

        /// <summary>
        /// Used by the four instrument-state commands.
        /// </summary>
        private void SetHearingInstrumentState(HearingInstrumentSide side, HearingInstrumentState state)
        {
            var hi = hearingSystem.InstrumentForSide(side) as HearingInstrument;

            // Calls SetState only when the state differs. When it is already current, every
            // property is raised instead so bound switches read it again.
            if(hi.State != state)
            {
                hi.SetState(state);
            }
            else
            {
                this.RaiseAllPropertiesChanged();
            }
            
        }

        /// <summary>
        /// Used only by the Connecting commands, after the state has been set.
        /// </summary>
        private void SetHearingInstrumentConnectingProgress(HearingInstrumentSide side, Double progress)
        {
            var hi = hearingSystem.InstrumentForSide(side) as HearingInstrument;
            hi.SetConnectingProgress(progress);
        }
        

        /// <summary>
        /// Writes a byte level without a range check. The levels offered come from
        /// TestBatteryLevels or from the 1/10 toggle.
        /// </summary>
        private void SetBatteryStatus(HearingInstrumentSide side, Byte level)
        {
            var hi = hearingSystem.InstrumentForSide(side) as HearingInstrument;
            hi.SetBatteryLevel(level);
        }

        /// <summary>
        /// Routes through the public property setter, which parses the string, writes the level
        /// again and raises the change.
        /// </summary>
        private void SelectedBatteryLevel(HearingInstrumentSide side, String level)
        {
            if (side == HearingInstrumentSide.Left)
                SelectedLeftBatteryLevel = level;
            else
                SelectedRightBatteryLevel = level;
        }

        /// <summary>
        /// Switches between the two ends of the level range. A level of 10 becomes 1, and any other
        /// level, such as 4, becomes 10.
        /// </summary>
        private void ToggleBatteryStatus(HearingInstrumentSide side)
        {
            var hi = hearingSystem.InstrumentForSide(side) as HearingInstrument;

            Byte level = (hi.BatteryLevel == 10) ? (Byte)1 : (Byte)10;
            hi.SetBatteryLevel(level);

            // Also updates the selected-level property. Its setter writes the same level to the
            // instrument a second time and raises the spinner's change.
            SelectedBatteryLevel(side, level.ToString());
        }

        /// <summary>
        /// NotCharging becomes Charging. Any other state becomes NotCharging.
        /// </summary>
        private void ToggleChargingState(HearingInstrumentSide side)
        {
            var hi = hearingSystem.InstrumentForSide(side) as HearingInstrument;
            
            Boolean isNotCharging = hi.BatteryChargingState == HIBatteryChargingState.NotCharging;

            HIBatteryChargingState state = isNotCharging ? HIBatteryChargingState.Charging : HIBatteryChargingState.NotCharging;

            hi.SetBatteryChargerState(state);
        }

        /// <summary>
        /// Returns "N/A" when RSSI is unavailable, for example in demo mode, or when no update has
        /// arrived yet for that side. Otherwise it returns the current dB value as text.
        /// </summary>
        private String GetRSSICurrentValuedB(HearingInstrumentSide side)
        {
            var rssiAvailable = side == HearingInstrumentSide.Left ? RSSIAvailableLeft : RSSIAvailableRight;
            var rssiInformation = side == HearingInstrumentSide.Left ? rssiInfoLeft : rssiInfoRight;

            return !rssiAvailable || rssiInformation == null
                ? "N/A"
                : rssiInformation.CurrentValuedB.ToString();
        }

        /// <summary>
        /// Never sets HasDevice directly. It flips the selected program's category and leaves
        /// HasDevice to follow from that. For programs other than 2, 3 and 5, nothing changes.
        /// </summary>
        private void ToggleHasDevice(HearingInstrumentSide side)
        {
            var hi = hearingSystem.InstrumentForSide(side) as HearingInstrument;
            Boolean hadDevice = hi.HasDevice;
            
            var selectedProgram = hi.SelectedProgram as HearingInstrumentProgram;
            
       // For Program2 and Program5, Standard becomes Exclusive and any other category becomes
       // Standard.
       if (selectedProgram.Index == ProgramIndex.Program2 || selectedProgram.Index == ProgramIndex.Program5) // Program 2 and 5
            {
         var category = (selectedProgram.Category == ProgramCategory.Standard) ? ProgramCategory.Exclusive : ProgramCategory.Standard;
        selectedProgram.SetCategory(category);

        // Both sides are raised because IsDeviceConnected may change along with the category.
        RaisePropertyChanged(() => IsDeviceConnectedLeft);
        RaisePropertyChanged(() => IsDeviceConnectedRight);
            }
            else if(selectedProgram.Index == ProgramIndex.Program3) // Program 3
            {
         // For Program3, Standard becomes Unknown and any other category becomes Standard.
         var category = (selectedProgram.Category == ProgramCategory.Standard) ? ProgramCategory.Unknown : ProgramCategory.Standard;
        selectedProgram.SetCategory(category);

        RaisePropertyChanged(() => IsDeviceConnectedLeft);
        RaisePropertyChanged(() => IsDeviceConnectedRight);
            }

            // If HasDevice did not change, for example on Program1, everything is raised so the
            // switch the user tapped goes back to the real value.
            if (hi.HasDevice == hadDevice)
            {
                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Flips the flag through the setter and then reads it back to see whether it took effect.
        /// </summary>
        private void ToggleIsDeviceConnected(HearingInstrumentSide side)
        {
            var hi = hearingSystem.InstrumentForSide(side) as HearingInstrument;

            var isDeviceConnected = hi.IsDeviceConnected;

            hi.SetIsDeviceConnected(!hi.IsDeviceConnected);

            // Equal values mean the setter left the flag as it was. Raising everything resets the
            // bound switch.
            if (hi.IsDeviceConnected == isDeviceConnected)
            {
                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// PhoneMic becomes Off. Off or BTBMic becomes PhoneMic, which replaces any active BTB
        /// mix-in.
        /// </summary>
        private void ToggleiPhoneMixInState(HearingInstrumentSide side)
        {
            var hi = hearingSystem.InstrumentForSide(side) as HearingInstrument;

            var mixInState = hi.MixInState == HIMixInState.PhoneMic ? HIMixInState.Off : HIMixInState.PhoneMic;

            hi.SetMixInState(mixInState);
        }

        /// <summary>
        /// BTBMic becomes Off. Off or PhoneMic becomes BTBMic.
        /// </summary>
        private void ToggleBTBMixInState(HearingInstrumentSide side)
        {
            var hi = hearingSystem.InstrumentForSide(side) as HearingInstrument;

            var mixInState = hi.MixInState == HIMixInState.BTBMic ? HIMixInState.Off : HIMixInState.BTBMic;

            hi.SetMixInState(mixInState);
        }

        /// <summary>
        /// Flips remote-control pairing. The resulting PropertyChanged is on the rebuild list.
        /// </summary>
        private void ToggleIsRemoteControlPaired(HearingInstrumentSide side)
        {
            var hi = hearingSystem.InstrumentForSide(side) as HearingInstrument;

            hi.SetIsRemoteControlPaired(!hi.IsRemoteControlPaired);
        }

        /// <summary>
        /// Flips BTB pairing. IsBTBPaired is on the rebuild list too.
        /// </summary>
        private void ToggleIsBTBPaired(HearingInstrumentSide side)
        {
            var hi = hearingSystem.InstrumentForSide(side) as HearingInstrument;

            hi.SetIsBTBPaired(!hi.IsBTBPaired);
        }

        /// <summary>
        /// Both branches do the same thing for their side: flip charging support, always reset the
        /// charger to NotCharging, and raise the IsCharging flag for that side.
        /// </summary>
        private void ToggleRechargeable(HearingInstrumentSide side)
        {
            if (side == HearingInstrumentSide.Right)
            {
                var hi = hearingSystem.InstrumentForSide(HearingInstrumentSide.Right) as HearingInstrument;

                hi.SetRechargeableStatus(!hi.BatteryChargingSupported);
                // Resets to NotCharging whichever way support was flipped, so turning support off
                // never leaves the instrument marked Charging.
                hi.SetBatteryChargerState(HIBatteryChargingState.NotCharging);

                RaisePropertyChanged(() => IsChargingRight);
            }
            else
            {
                var hi = hearingSystem.InstrumentForSide(HearingInstrumentSide.Left) as HearingInstrument;

                hi.SetRechargeableStatus(!hi.BatteryChargingSupported);
                hi.SetBatteryChargerState(HIBatteryChargingState.NotCharging);

                RaisePropertyChanged(() => IsChargingLeft);
            }

        }

        /// <summary>
        /// Decides from the manager's current status, then writes an array to the instrument. If an
        /// error is currently reported for the side, the OK array is written; otherwise the NotOK
        /// array is.
        /// </summary>
        private void ToggleRieErrorDetected(HearingInstrumentSide side)
        {
            var hi = hearingSystem.InstrumentForSide(side) as HearingInstrument;

            if (side == HearingInstrumentSide.Right)
            {
                var isErrorDetected = RieErrorDetectedRight;
                // Despite its name, this variable holds either array, chosen by the current error
                // flag.
                var rieNotOKState = isErrorDetected ? RightRieOK : RightRieNotOK;
                hi.SetReceiverInEarState(rieNotOKState);
            }
            else
            {
                var isErrorDetected = RieErrorDetectedLeft;
                var rieNotOKState = isErrorDetected ? LeftRieOK : LeftRieNotOK;
                hi.SetReceiverInEarState(rieNotOKState);
            }

        }


        #endregion

        #region private methods

        /// <summary>
        /// Runs once and sets the row counts that ReCreateHISettingLists relies on.
        /// </summary>
        private void SetupLists()
        {
            // Two passes give HISettings 4 rows, HIBatterySettings 4 here, and HIDeviceSettings,
            // HIMixInSettings and HIAccessorySettings 2 rows each.
            for (Int32 item = 0; item < 2; item++)
            {
                HISettings.Add(new HISettingItemViewModel());
                HISettings.Add(new HISettingItemViewModel());

                HIBatterySettings.Add(new HISettingItemViewModel());
                HIBatterySettings.Add(new HISettingItemViewModel());
                HIDeviceSettings.Add(new HISettingItemViewModel());

                HIMixInSettings.Add(new HISettingItemViewModel());

                HIAccessorySettings.Add(new HISettingItemViewModel());

            }
            // A fifth battery row at index 4 holds the RSSI line.
            HIBatterySettings.Add(new HISettingItemViewModel());

            HIRieSettings.Add(new HISettingItemViewModel());

            // Sections wrap the same collection instances, so later row changes appear in them
            // without re-adding anything.
            HISettingSections.Add(new HISettingSectionViewModel() { Name = "Hearing Instruments", Settings = HISettings });
            HISettingSections.Add(new HISettingSectionViewModel() { Name = "BatteryLevels", Settings = HIBatterySettings });
            HISettingSections.Add(new HISettingSectionViewModel() { Name = "Devices", Settings = HIDeviceSettings });
            HISettingSections.Add(new HISettingSectionViewModel() { Name = "Mix-In state", Settings = HIMixInSettings });
            HISettingSections.Add(new HISettingSectionViewModel() { Name = "Accessoires", Settings = HIAccessorySettings });
            HISettingSections.Add(new HISettingSectionViewModel() { Name = "Receiver Detection", Settings = HIRieSettings });

            // Fills the spinner values "1" to "10" as strings, the same text the battery-level
            // setters parse.
            for (Byte item = 1; item <= 10; item++)
            {
                TestBatteryLevels.Add(item.ToString());
            }
        }

        /// <summary>
        /// Rewrites every row in place from the current getters. Each row gets a name, selection
        /// state, enabled state and commands, and each index must exist from SetupLists.
        /// </summary>
        private void ReCreateHISettingLists()
        {
            // The four instrument-state rows are enabled only in demo mode, and each is selected
            // when its state matches.
            var hiStateNotUsed = HISettings[0]; 
            hiStateNotUsed.Name = "Not Used";
            hiStateNotUsed.LeftButtonSelected = HIStateNotUsedLeft;
            hiStateNotUsed.RightButtonSelected = HIStateNotUsedRight;
            hiStateNotUsed.LeftButtonEnabled = DemoMode;
            hiStateNotUsed.RightButtonEnabled = DemoMode;
            hiStateNotUsed.LeftButtonSelectCommand = OnNotUsedHISwitchLeftToggleCommand; 
            hiStateNotUsed.RightButtonSelectCommand = OnNotUsedHISwitchRightToggleCommand;

            var hiStatePaired = HISettings[1]; 
            hiStatePaired.Name = "Paired";
            hiStatePaired.LeftButtonSelected = HIStatePairedLeft;
            hiStatePaired.RightButtonSelected = HIStatePairedRight;
            hiStatePaired.LeftButtonEnabled = DemoMode;
            hiStatePaired.RightButtonEnabled = DemoMode;
            hiStatePaired.LeftButtonSelectCommand = OnPairedHISwitchLeftToggleCommand;
            hiStatePaired.RightButtonSelectCommand = OnPairedHISwitchRightToggleCommand;

            var hiStateConnecting = HISettings[2]; 
            hiStateConnecting.Name = "Connecting";
            hiStateConnecting.LeftButtonSelected = HIStateConnectingLeft;
            hiStateConnecting.RightButtonSelected = HIStateConnectingRight;
            hiStateConnecting.LeftButtonEnabled = DemoMode;
            hiStateConnecting.RightButtonEnabled = DemoMode;
            hiStateConnecting.LeftButtonSelectCommand = OnConnectingHISwitchLeftToggleCommand;
            hiStateConnecting.RightButtonSelectCommand = OnConnectingHISwitchRightToggleCommand;

            var hiStateConnected = HISettings[3]; 
            hiStateConnected.Name = "Connected"; 
            hiStateConnected.LeftButtonSelected = HIStateConnectedLeft;
            hiStateConnected.RightButtonSelected = HIStateConnectedRight;
            hiStateConnected.LeftButtonEnabled = DemoMode;
            hiStateConnected.RightButtonEnabled = DemoMode;
            hiStateConnected.LeftButtonSelectCommand = OnConnectedHISwitchLeftToggleCommand; 
            hiStateConnected.RightButtonSelectCommand = OnConnectedHISwitchRightToggleCommand;

            // The spinner row shows the current levels as text and is enabled only in demo mode
            // with charging support.
            var hibatteryLevel = HIBatterySettings[0]; 
            hibatteryLevel.Name = "BatteryLevel";
            hibatteryLevel.LeftButtonEnabled = IsChargingLeftEnabled;
            hibatteryLevel.RightButtonEnabled = IsChargingRightEnabled;
            hibatteryLevel.LeftSideValue = SelectedLeftBatteryLevel;
            hibatteryLevel.RightSideValue = SelectedRightBatteryLevel;
            hibatteryLevel.LeftSpinnerSelectCommand = OnBatteryLevelSelectLeftCommand;
            hibatteryLevel.RightSpinnerSelectCommand = OnBatteryLevelSelectRightCommand;
            // Both spinners point at the same TestBatteryLevels collection.
            hibatteryLevel.RightSideValues = hibatteryLevel.LeftSideValues = TestBatteryLevels;

            // Selected when the level equals 10. Its command switches between 10 and 1, and only
            // in demo mode with a connected instrument.
            var hibatteryLevelAsString = HIBatterySettings[1]; 
            hibatteryLevelAsString.Name = "BatteryLow";
            hibatteryLevelAsString.LeftButtonSelected = BatteryLevelMaxLeft;
            hibatteryLevelAsString.RightButtonSelected = BatteryLevelMaxRight;
            hibatteryLevelAsString.LeftButtonEnabled = DemoModeHIConnectedLeft;
            hibatteryLevelAsString.RightButtonEnabled = DemoModeHIConnectedRight;
            hibatteryLevelAsString.LeftButtonSelectCommand = OnBatterySwitchLeftToggleCommand;
            hibatteryLevelAsString.RightButtonSelectCommand = OnBatterySwitchRightToggleCommand;

            var hisCharging = HIBatterySettings[2]; 
            hisCharging.Name = "Charging";
            hisCharging.LeftButtonSelected = IsChargingLeft;
            hisCharging.RightButtonSelected = IsChargingRight;
            hisCharging.LeftButtonEnabled = IsChargingLeftEnabled;
            hisCharging.RightButtonEnabled = IsChargingRightEnabled;
            hisCharging.LeftButtonSelectCommand = OnChargingLeftToggleCommand;
            hisCharging.RightButtonSelectCommand = OnChargingRightToggleCommand;

            // Charging support can be switched in demo mode whatever the connection state.
            var hirechargeable = HIBatterySettings[3]; 
            hirechargeable.Name = "Rechargeable";
            hirechargeable.LeftButtonSelected = IsRechargeableLeft;
            hirechargeable.RightButtonSelected = IsRechargeableRight;
            hirechargeable.LeftButtonEnabled = DemoMode;
            hirechargeable.RightButtonEnabled = DemoMode;
            hirechargeable.LeftButtonSelectCommand = OnIsRechargeableLeftSwitchToggleCommand;
            hirechargeable.RightButtonSelectCommand = OnIsRechargeableRightSwitchToggleCommand;

            //Rssi
           var rssi = HIBatterySettings[4];
           // The RSSI row has only a name and enabled state, with no selection or command. Its
           // value comes from the RSSICurrentValuedB properties.
           rssi.Name = "RSSI (dB)";
           rssi.LeftButtonEnabled = RSSIAvailableLeft;
           rssi.RightButtonEnabled = RSSIAvailableRight;
            
            // Enabled only for programs 2, 3 and 5 on a connected demo instrument, matching the
            // branches in ToggleHasDevice.
            var hasDevice = HIDeviceSettings[0]; 
            hasDevice.Name = "Has Device";
            hasDevice.LeftButtonSelected = HasDeviceLeft;
            hasDevice.RightButtonSelected = HasDeviceRight;
            hasDevice.LeftButtonEnabled = HasDeviceAdjustmentAllowedLeft;
            hasDevice.RightButtonEnabled = HasDeviceAdjustmentAllowedRight;
            hasDevice.LeftButtonSelectCommand = OnHasDeviceSwitchLeftToggleCommand;
            hasDevice.RightButtonSelectCommand = OnHasDeviceSwitchRightToggleCommand;

            // Enabled only when the selected program is a Streamer on a connected demo instrument.
            var hiDeviceConnected = HIDeviceSettings[1]; 
            hiDeviceConnected.Name = "Connected";
            hiDeviceConnected.LeftButtonSelected = IsDeviceConnectedLeft;
            hiDeviceConnected.RightButtonSelected = IsDeviceConnectedRight;
            hiDeviceConnected.LeftButtonEnabled = DemoModeHIConnectedHasStreamerDeviceLeft;
            hiDeviceConnected.RightButtonEnabled = DemoModeHIConnectedHasStreamerDeviceRight;
            hiDeviceConnected.LeftButtonSelectCommand = OnIsDeviceConnectedSwitchLeftToggleCommand;
            hiDeviceConnected.RightButtonSelectCommand = OnIsDeviceConnectedSwitchRightToggleCommand;

            // The iPhone row uses its own enabled rule, which turns it off on Android.
            var iPhoneMixIn = HIMixInSettings[0]; 
            iPhoneMixIn.Name = "iPhone";
            iPhoneMixIn.LeftButtonSelected = IsiPhoneMixInLeft;
            iPhoneMixIn.RightButtonSelected = IsiPhoneMixInRight;
            iPhoneMixIn.LeftButtonEnabled = IsiPhoneMixInLeftEnabled;
            iPhoneMixIn.RightButtonEnabled = IsiPhoneMixInRightEnabled;
            iPhoneMixIn.LeftButtonSelectCommand = OniPhoneMixInLeftToggleCommand;
            iPhoneMixIn.RightButtonSelectCommand = OniPhoneMixInRightToggleCommand;

          // The BTB mix-in row shares MixInState with the iPhone row, so selecting one clears the
          // other after the rebuild.
          var BTBMixIn = HIMixInSettings[1];
          BTBMixIn.Name = "BTB";
          BTBMixIn.LeftButtonSelected = IsBTBMixInLeft;
          BTBMixIn.RightButtonSelected = IsBTBMixInRight;
          BTBMixIn.LeftButtonEnabled = IsBTBMixInLeftEnabled;
          BTBMixIn.RightButtonEnabled = IsBTBMixInRightEnabled;
          BTBMixIn.LeftButtonSelectCommand = OnBTBMixInLeftToggleCommand;
          BTBMixIn.RightButtonSelectCommand = OnBTBMixInRightToggleCommand;

            // The accessory pairing rows can be switched in demo mode whatever the connection
            // state.
            var remoteControlPaired = HIAccessorySettings[0]; 
            remoteControlPaired.Name = "Remote Ctrl";
            remoteControlPaired.LeftButtonSelected = IsRemoteControlPairedLeft;
            remoteControlPaired.RightButtonSelected = IsRemoteControlPairedRight;
            remoteControlPaired.LeftButtonEnabled = DemoMode;
            remoteControlPaired.RightButtonEnabled = DemoMode;
            remoteControlPaired.LeftButtonSelectCommand = OnIsRemoteControlPairedSwitchLeftToggleCommand;
            remoteControlPaired.RightButtonSelectCommand = OnIsRemoteControlPairedSwitchRightToggleCommand;
            
            var btbPaired = HIAccessorySettings[1]; 
            btbPaired.Name = "BTB";
            btbPaired.LeftButtonSelected = IsBTBPairedLeft;
            btbPaired.RightButtonSelected = IsBTBPairedRight;
            btbPaired.LeftButtonEnabled = DemoMode;
            btbPaired.RightButtonEnabled = DemoMode;
            btbPaired.LeftButtonSelectCommand = OnIsBTBPairedSwitchLeftToggleCommand;
            btbPaired.RightButtonSelectCommand = OnIsBTBPairedSwitchRightToggleCommand;

            // Selection reflects the receiver manager's status. Tapping writes an OK or NotOK
            // array to the instrument.
            var rieErrorDetected = HIRieSettings[0]; 
            rieErrorDetected.Name = "Error Detected";
            rieErrorDetected.LeftButtonSelected = RieErrorDetectedLeft;
            rieErrorDetected.RightButtonSelected = RieErrorDetectedRight;
            rieErrorDetected.LeftButtonEnabled = DemoMode;
            rieErrorDetected.RightButtonEnabled = DemoMode;
            rieErrorDetected.LeftButtonSelectCommand = OnRieErrorDetectedLeftSwitchToggleCommand;
            rieErrorDetected.RightButtonSelectCommand = OnRieErrorDetectedRightSwitchToggleCommand;
        }

        #endregion
    }
}
