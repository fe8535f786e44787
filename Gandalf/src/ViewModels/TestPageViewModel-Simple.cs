/*
 * Exposes a test page for a hearing system so that, in demo mode, the user can force each hearing
 * instrument's state, battery level, device, device connection and accessory pairing through
 * switch commands. The constructor takes the hearing model singleton, attaches to the current
 * hearing system's left and right instruments, and builds three setting lists that the view shows
 * as sections. A command casts the instrument to the concrete HearingInstrument and calls one of
 * its setters. The resulting PropertyChanged events come back through
 * HearingInstrumentPropertyChanged, which refreshes every bound property and rebuilds the lists.
 * RSSI readings arrive separately through RSSIUpdated handlers, which BecomeActive and
 * BecomeInactive add and remove. A small IProgress receiver at the end keeps the latest firmware
 * update report as a bindable property.
 */
using System;
using CyveZo.App.Model;
using CyveZo.App.BLE.XPlatform.RemoteCommunication;
using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using MvvmCross.Commands;
using System.ComponentModel;
using System.Collections.ObjectModel;

using Gandalf.ViewModels.TestPage;

using CyveZo.App.Common;

using CyveZo.XPlatform.Common;
using CyveZo.App.Accessory;
using CyveZo.App.Model.FirmwareUpdate;
using CyveZo.App.Tracking;

using CyveZo.XPlatform.BleIdentifier;

namespace Gandalf.ViewModels
{
    public class TestPageViewModelSimple
		: MvxViewModel
    {
		#region private fields

		/// <summary>
		/// Supplies DemoMode and the current hearing system, and raises
		/// CurrentHearingSystemChanged, which the constructor uses to re-attach.
		/// </summary>
		private IHearingModel hearingModel;
		private IHearingSystem hearingSystem;
		/// <summary>
		/// hiLeft and hiRight are copied from hearingSystem on each attach, so the derived
		/// properties below read whichever system was attached last.
		/// </summary>
		private IHearingInstrument hiLeft;
		private IHearingInstrument hiRight;
		/// <summary>
		/// Last RSSI report per side, stored by OnRSSIUpdate; both are null until the first report
		/// for that side arrives.
		/// </summary>
		private RSSIInfo rssiInfoLeft;
		private RSSIInfo rssiInfoRight;

		#endregion

		#region public properties

		/// <summary>
		/// Read live from the model on each access, so every flag built on it follows the model
		/// without any cached copy here.
		/// </summary>
		public bool DemoMode { get { return hearingModel.DemoMode; } }

		public bool HIStateNotUsedLeft { get { return hiLeft.State == HearingInstrumentState.NotUsed; } }
		public bool HIStateNotUsedRight { get { return hiRight.State == HearingInstrumentState.NotUsed; } }	
		public bool HIStatePairedLeft { get { return hiLeft.State == HearingInstrumentState.Paired; } }
		public bool HIStatePairedRight { get { return hiRight.State == HearingInstrumentState.Paired; } }	
		public bool HIStateConnectingLeft { get { return hiLeft.State == HearingInstrumentState.Connecting; } }
		public bool HIStateConnectingRight { get { return hiRight.State == HearingInstrumentState.Connecting; } }
		public bool HIStateConnectedLeft { get { return hiLeft.State == HearingInstrumentState.Connected; } }
		public bool HIStateConnectedRight { get { return hiRight.State == HearingInstrumentState.Connected; } }

		public bool DemoModeHIConnectedLeft { get { return DemoMode && HIStateConnectedLeft; } }
		public bool DemoModeHIConnectedRight { get { return DemoMode && HIStateConnectedRight; } }

		/// <summary>
		/// Only the exact level 10 counts as full; ToggleBatteryStatus switches between 10 and a
		/// low value, so this flag tracks that switch.
		/// </summary>
		public bool BatteryLevelMaxLeft { get { return hiLeft.BatteryLevel == 10; } }
		public bool BatteryLevelMaxRight { get { return hiRight.BatteryLevel == 10; } }
		
		/// <summary>
		/// RSSI is only shown outside demo mode and while the instrument is connecting or
		/// connected; GetRSSICurrentValuedB returns "N/A" whenever this is false.
		/// </summary>
		public bool RSSIAvailableLeft { get { return !DemoMode && (HIStateConnectingLeft || HIStateConnectedLeft); } }
		public bool RSSIAvailableRight { get { return !DemoMode && (HIStateConnectingRight || HIStateConnectedRight); } }	
		public string RSSICurrentValuedBLeft { get { return GetRSSICurrentValuedB(HearingInstrumentSide.Left); } }
		public string RSSICurrentValuedBRight { get { return GetRSSICurrentValuedB(HearingInstrumentSide.Right); } }	

		/// <summary>
		/// Program2, Program3 and Program5 are the programs that ToggleHasDevice can change, so the
		/// Has Device switch is enabled only for them.
		/// </summary>
		public bool HasDeviceAdjustmentAllowedLeft { get { return DemoModeHIConnectedLeft && IsProgramWithConfigurableDevice(hiLeft.SelectedProgramIndex); } }
		public bool HasDeviceAdjustmentAllowedRight { get { return DemoModeHIConnectedRight && IsProgramWithConfigurableDevice(hiRight.SelectedProgramIndex); } }

		public bool HasDeviceLeft { get { return hiLeft.HasDevice; } }
		public bool HasDeviceRight { get { return hiRight.HasDevice; } }

		/// <summary>
		/// Reads the selected program's category; the device Connected switch is enabled only when
		/// that category is Streamer.
		/// </summary>
		public bool DemoModeHIConnectedHasStreamerDeviceLeft { get { return DemoModeHIConnectedLeft && (hiLeft.SelectedProgram.Category == ProgramCategory.Streamer); } }
		public bool DemoModeHIConnectedHasStreamerDeviceRight { get { return DemoModeHIConnectedRight && (hiRight.SelectedProgram.Category == ProgramCategory.Streamer); } }

		public bool IsDeviceConnectedLeft { get { return hiLeft.IsDeviceConnected; } }
		public bool IsDeviceConnectedRight { get { return hiRight.IsDeviceConnected; } }

		public bool IsRemoteControlPairedLeft { get { return hiLeft.IsRemoteControlPaired; } }
		public bool IsRemoteControlPairedRight { get { return hiRight.IsRemoteControlPaired; } }

        public bool IsBTBPairedLeft { get { return hiLeft.IsBTBPaired; } }
		public bool IsBTBPairedRight { get { return hiRight.IsBTBPaired; } }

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

		public MvxCommand OnHasDeviceSwitchLeftToggleCommand { get; private set; }
		public MvxCommand OnHasDeviceSwitchRightToggleCommand { get; private set; }

		public MvxCommand OnIsDeviceConnectedSwitchLeftToggleCommand { get; private set; }
        public MvxCommand OnIsDeviceConnectedSwitchRightToggleCommand { get; private set; }

        public MvxCommand OnIsRemoteControlPairedSwitchLeftToggleCommand { get; private set; }
        public MvxCommand OnIsRemoteControlPairedSwitchRightToggleCommand { get; private set; }

        public MvxCommand OnIsBTBPairedSwitchLeftToggleCommand { get; private set; }
        public MvxCommand OnIsBTBPairedSwitchRightToggleCommand { get; private set; }

        #endregion

        #region private functions

        /// <summary>
        /// Replaces the instrument fields and hooks their PropertyChanged events; raising all
        /// properties afterwards makes bindings re-read values from the new instruments.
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
        /// Takes the old system as a parameter because by the time it runs the fields may already
        /// be overwritten; it removes only the PropertyChanged handlers, not the RSSI ones.
        /// </summary>
        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            oldHearingSystem.Left.PropertyChanged -= HearingInstrumentPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= HearingInstrumentPropertyChanged;
        }

        /// <summary>
        /// Adds the RSSI handlers to the instruments currently in hiLeft and hiRight; each call
        /// adds them again, so calls must pair with StopSubscriptions or every update is handled
        /// twice.
        /// </summary>
        private void StartSubscriptions()
        {
            hiLeft.RSSIUpdated += OnRSSIUpdate;
			hiRight.RSSIUpdated += OnRSSIUpdate;
        }

        private void StopSubscriptions()
        {
            hiLeft.RSSIUpdated -= OnRSSIUpdate;
			hiRight.RSSIUpdated -= OnRSSIUpdate;
        }

        /// <summary>
        /// RSSI events reach this view model only between BecomeActive and BecomeInactive; state
        /// and battery changes are followed from construction on regardless.
        /// </summary>
        public void BecomeActive()
        {
			StartSubscriptions();
        }

        public void BecomeInactive()
        {
            StopSubscriptions();
        }

		/// <summary>
		/// The sections hold references to the three item collections below, which
		/// ReCreateHISettingLists clears and refills in place rather than replacing.
		/// </summary>
		public ObservableCollection<HISettingSectionViewModel> HISettingSections { get; set; } = new ObservableCollection<HISettingSectionViewModel>();
		public ObservableCollection<HISettingItemViewModel> HISettings { get; set; } = new ObservableCollection<HISettingItemViewModel>();
        public ObservableCollection<HISettingItemViewModel> HIDeviceSettings { get; set; } = new ObservableCollection<HISettingItemViewModel>();
        public ObservableCollection<HISettingItemViewModel> HIAccessorySettings { get; set; } = new ObservableCollection<HISettingItemViewModel>();

        public TestPageViewModelSimple()
		{
            // Commands are created first because ReCreateHISettingLists copies these command
            // properties into the items; built earlier, the items would hold null commands.
            OnNotUsedHISwitchLeftToggleCommand = new MvxCommand(() => { SetHearingInstrumentState(HearingInstrumentSide.Left, HearingInstrumentState.NotUsed); });
            OnNotUsedHISwitchRightToggleCommand = new MvxCommand(() => { SetHearingInstrumentState(HearingInstrumentSide.Right, HearingInstrumentState.NotUsed); });
            OnPairedHISwitchLeftToggleCommand = new MvxCommand(() => { SetHearingInstrumentState(HearingInstrumentSide.Left, HearingInstrumentState.Paired); });
            OnPairedHISwitchRightToggleCommand = new MvxCommand(() => { SetHearingInstrumentState(HearingInstrumentSide.Right, HearingInstrumentState.Paired); });
            // The connecting state is set before the progress, which is fixed at 0.5 so the view
            // shows a half-finished connection.
            OnConnectingHISwitchLeftToggleCommand = new MvxCommand(() => { SetHearingInstrumentState(HearingInstrumentSide.Left, HearingInstrumentState.Connecting); SetHearingInstrumentConnectingProgress(HearingInstrumentSide.Left, 0.5); });
            OnConnectingHISwitchRightToggleCommand = new MvxCommand(() => { SetHearingInstrumentState(HearingInstrumentSide.Right, HearingInstrumentState.Connecting); SetHearingInstrumentConnectingProgress(HearingInstrumentSide.Right, 0.5); });
            OnConnectedHISwitchLeftToggleCommand = new MvxCommand(() => { SetHearingInstrumentState(HearingInstrumentSide.Left, HearingInstrumentState.Connected); });
            OnConnectedHISwitchRightToggleCommand = new MvxCommand(() => { SetHearingInstrumentState(HearingInstrumentSide.Right, HearingInstrumentState.Connected); });

            OnBatterySwitchLeftToggleCommand = new MvxCommand(() => { ToggleBatteryStatus(HearingInstrumentSide.Left); });
            OnBatterySwitchRightToggleCommand = new MvxCommand(() => { ToggleBatteryStatus(HearingInstrumentSide.Right); });

            OnHasDeviceSwitchLeftToggleCommand = new MvxCommand(() => { ToggleHasDevice(HearingInstrumentSide.Left); });
            OnHasDeviceSwitchRightToggleCommand = new MvxCommand(() => { ToggleHasDevice(HearingInstrumentSide.Right); });

            OnIsDeviceConnectedSwitchLeftToggleCommand = new MvxCommand(() => { ToggleIsDeviceConnected(HearingInstrumentSide.Left); });
            OnIsDeviceConnectedSwitchRightToggleCommand = new MvxCommand(() => { ToggleIsDeviceConnected(HearingInstrumentSide.Right); });

            OnIsRemoteControlPairedSwitchLeftToggleCommand = new MvxCommand(() => { ToggleIsRemoteControlPaired(HearingInstrumentSide.Left); });
            OnIsRemoteControlPairedSwitchRightToggleCommand = new MvxCommand(() => { ToggleIsRemoteControlPaired(HearingInstrumentSide.Right); });

            OnIsBTBPairedSwitchLeftToggleCommand = new MvxCommand(() => { ToggleIsBTBPaired(HearingInstrumentSide.Left); });
            OnIsBTBPairedSwitchRightToggleCommand = new MvxCommand(() => { ToggleIsBTBPaired(HearingInstrumentSide.Right); });

            hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
            // Order matters: the RSSI handlers are removed while hiLeft and hiRight still point to
            // the old instruments, then the old PropertyChanged handlers go, the fields are
            // replaced, and RSSI handlers are added to the new ones.
            hearingModel.CurrentHearingSystemChanged += (oldHearingSystem, newHearingSystem) => 
            { 
                StopSubscriptions();
                DetachFromHearingSystem(oldHearingSystem);
                AttachToHearingSystem(newHearingSystem);
                StartSubscriptions();
            };

            AttachToHearingSystem(hearingModel.CurrentHearingSystem);
            // The lists are first built here, after attaching, because the item values are read
            // from the current instruments.
            ReCreateHISettingLists();
		}

        /// <summary>
        /// Runs at finalization and unhooks from whichever hearing system was attached last.
        /// </summary>
        ~TestPageViewModelSimple()
        {
            StopSubscriptions();
            DetachFromHearingSystem(hearingSystem);
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Only state, battery, device connection, remote control and BTB changes trigger a
        /// refresh; other property names are ignored.
        /// </summary>
        private void HearingInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IHearingInstrument hi = sender as IHearingInstrument;

            if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.State) ||
                e.PropertyName == PropertyUtility.GetPropertyName(() => hi.BatteryLevel) ||
                e.PropertyName == PropertyUtility.GetPropertyName(() => hi.IsDeviceConnected) ||
                e.PropertyName == PropertyUtility.GetPropertyName(() => hi.IsRemoteControlPaired) ||
                e.PropertyName == PropertyUtility.GetPropertyName(() => hi.IsBTBPaired))
            {
                // The items copy boolean values when they are built, so raising properties alone
                // does not update them; the lists must be rebuilt to show the new values.
                RaiseAllPropertiesChanged();
                ReCreateHISettingLists();
            }
        }

        private void OnRSSIUpdate(object sender, RssiUpdatedEventArgs e)
        {
            // Any side other than Left is treated as Right; the raised property makes the view
            // call GetRSSICurrentValuedB for that side again.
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

        #endregion

        #region private static functions

        /// <summary>
        /// Program2, Program3 and Program5 match the programs whose category ToggleHasDevice
        /// switches.
        /// </summary>
        private static bool IsProgramWithConfigurableDevice(ProgramIndex programIndex)
        {
            return (programIndex == ProgramIndex.Program2) || (programIndex == ProgramIndex.Program3) || (programIndex == ProgramIndex.Program5);
        }

        #endregion

        #region private functions

        private void SetHearingInstrumentState(HearingInstrumentSide side, HearingInstrumentState state)
        {
            // The interface is cast to the concrete HearingInstrument because the setters used
            // here are only available on that type.
            HearingInstrument hearingInstrument = hearingSystem.InstrumentForSide(side) as HearingInstrument;
            // SetState is skipped when the state already matches; raising all properties instead
            // lets bound switches re-read the unchanged value, for example after tapping an
            // already selected state.
            if (hearingInstrument.State != state)
            {
                hearingInstrument.SetState(state);
            }
            else
            {
                RaiseAllPropertiesChanged();
            }
        }

        private void SetHearingInstrumentConnectingProgress(HearingInstrumentSide side, double progress)
        {
            HearingInstrument hearingInstrument = hearingSystem.InstrumentForSide(side) as HearingInstrument;
            hearingInstrument.SetConnectingProgress(progress);
        }

		/// <summary>
		/// Switches between full and low: a level of 10 becomes 1 on the right and 2 on the left,
		/// and any other level, such as 2, becomes 10. The two sides therefore show different low
		/// levels.
		/// </summary>
		private void ToggleBatteryStatus(HearingInstrumentSide side)
		{
            HearingInstrument hearingInstrument = hearingSystem.InstrumentForSide(side) as HearingInstrument;
			byte batteryLevel;
			if (hearingInstrument.BatteryLevel == 10)
			{
				batteryLevel = 1;
				if (hearingInstrument.Side == HearingInstrumentSide.Left)
				{
					batteryLevel++;
				}
			}
			else
			{
				batteryLevel = 10;
			}

            hearingInstrument.SetBatteryLevel(batteryLevel);
		}

		private string GetRSSICurrentValuedB(HearingInstrumentSide side)
		{
			// Both inputs are chosen by side, so the left value needs the left instrument
			// connected and at least one left RSSI report.
			bool isRSSIAvailable = (side == HearingInstrumentSide.Left) ? RSSIAvailableLeft : RSSIAvailableRight;
			RSSIInfo rssiInfo = (side == HearingInstrumentSide.Left) ? rssiInfoLeft : rssiInfoRight;
			
			// A stored reading stays in its field after the instrument disconnects, but the
			// availability check hides it, giving "N/A".
			if (!isRSSIAvailable || rssiInfo == null)
			{
				return "N/A";
			}
			else
			{
				return rssiInfo.CurrentValuedB.ToString();
			}
		}

		/// <summary>
		/// HasDevice is not set directly; the selected program's category is changed instead.
		/// Program2 and Program5 switch between Conversation and Mic, Program3 between Conversation
		/// and TV. Any category other than Conversation becomes Conversation, and other programs
		/// are left alone.
		/// </summary>
		private void ToggleHasDevice(HearingInstrumentSide side)
		{
            HearingInstrument hearingInstrument = hearingSystem.InstrumentForSide(side) as HearingInstrument;
			bool oldHasDeviceValue = hearingInstrument.HasDevice;
			HearingInstrumentProgram selectedProgram = hearingInstrument.SelectedProgram as HearingInstrumentProgram;
			if (selectedProgram.Index == ProgramIndex.Program2 || selectedProgram.Index == ProgramIndex.Program5)
			{
				ProgramCategory programCategory = (selectedProgram.Category == ProgramCategory.Conversation) ? ProgramCategory.Mic : ProgramCategory.Conversation;
				selectedProgram.SetCategory(programCategory);

				// Both sides are raised because the changed program state is not tied to one
				// side's property here.
				RaisePropertyChanged(() => IsDeviceConnectedLeft);
				RaisePropertyChanged(() => IsDeviceConnectedRight);
			}
			else if (selectedProgram.Index == ProgramIndex.Program3)
			{
				ProgramCategory programCategory = (selectedProgram.Category == ProgramCategory.Conversation) ? ProgramCategory.TV : ProgramCategory.Conversation;
				selectedProgram.SetCategory(programCategory);

				RaisePropertyChanged(() => IsDeviceConnectedLeft);
				RaisePropertyChanged(() => IsDeviceConnectedRight);
			}

			// If HasDevice did not change, for example on a program outside 2, 3 and 5, no
			// instrument event will rebuild the page, so all properties are raised to let the
			// switch show the real value again.
			if (hearingInstrument.HasDevice == oldHasDeviceValue)
			{
				RaiseAllPropertiesChanged();
			}
		}

		private void ToggleIsDeviceConnected(HearingInstrumentSide side)
        {
            HearingInstrument hearingInstrument = hearingSystem.InstrumentForSide(side) as HearingInstrument;
			bool oldValue = hearingInstrument.IsDeviceConnected;
			hearingInstrument.SetIsDeviceConnected(!hearingInstrument.IsDeviceConnected);
			// When the setter leaves the value as it was, a full refresh lets the switch return to
			// that value.
			if (hearingInstrument.IsDeviceConnected == oldValue)
			{
				RaiseAllPropertiesChanged();
			}
		}

		/// <summary>
		/// Flips the pairing flag; the view updates through the IsRemoteControlPaired event handled
		/// in HearingInstrumentPropertyChanged.
		/// </summary>
		private void ToggleIsRemoteControlPaired(HearingInstrumentSide side)
        {
			HearingInstrument hearingInstrument = hearingSystem.InstrumentForSide(side) as HearingInstrument;
            hearingInstrument.SetIsRemoteControlPaired(!hearingInstrument.IsRemoteControlPaired);
		}

        /// <summary>
        /// Flips the BTB flag; the IsBTBPaired event then rebuilds the lists.
        /// </summary>
        private void ToggleIsBTBPaired(HearingInstrumentSide side)
        {
            HearingInstrument hearingInstrument = hearingSystem.InstrumentForSide(side) as HearingInstrument;
            hearingInstrument.SetIsBTBPaired(!hearingInstrument.IsBTBPaired);
        }

        /// <summary>
        /// Builds every item from the current property values, so it has to run again after each
        /// relevant change. Sections are cleared first and added again last, each pointing to the
        /// same collection instances.
        /// </summary>
        private void ReCreateHISettingLists()
		{
			HISettingSections.Clear();
			HISettings.Clear();

            // The four state rows are enabled only in demo mode; the row whose state matches the
            // instrument is the selected one.
            HISettings.Add(new HISettingItemViewModel
            {
                Name = "Not Used",
                LeftButtonSelected = HIStateNotUsedLeft, RightButtonSelected = HIStateNotUsedRight,
                LeftButtonEnabled = DemoMode, RightButtonEnabled = DemoMode,
                LeftButtonSelectCommand = OnNotUsedHISwitchLeftToggleCommand,
                RightButtonSelectCommand = OnNotUsedHISwitchRightToggleCommand
            });

            HISettings.Add(new HISettingItemViewModel
			{
				Name = "Paired",
				LeftButtonSelected = HIStatePairedLeft, RightButtonSelected = HIStatePairedRight,
				LeftButtonEnabled = DemoMode, RightButtonEnabled = DemoMode,
                LeftButtonSelectCommand = OnPairedHISwitchLeftToggleCommand,
                RightButtonSelectCommand = OnPairedHISwitchRightToggleCommand
            });

			HISettings.Add(new HISettingItemViewModel
			{
				Name = "Connecting",
				LeftButtonSelected = HIStateConnectingLeft, RightButtonSelected = HIStateConnectingRight,
				LeftButtonEnabled = DemoMode, RightButtonEnabled = DemoMode,
                LeftButtonSelectCommand = OnConnectingHISwitchLeftToggleCommand,
                RightButtonSelectCommand = OnConnectingHISwitchRightToggleCommand
            });

			HISettings.Add(new HISettingItemViewModel
			{
				Name = "Connected",
				LeftButtonSelected = HIStateConnectedLeft, RightButtonSelected = HIStateConnectedRight,
				LeftButtonEnabled = DemoMode, RightButtonEnabled = DemoMode,
                LeftButtonSelectCommand = OnConnectedHISwitchLeftToggleCommand,
                RightButtonSelectCommand = OnConnectedHISwitchRightToggleCommand
            });

			// The battery switch is enabled only in demo mode with the instrument connected; it is
			// selected when the level is 10.
			HISettings.Add(new HISettingItemViewModel
			{
				Name = "Battery",
				LeftButtonSelected = BatteryLevelMaxLeft, RightButtonSelected = BatteryLevelMaxRight,
                LeftButtonEnabled = DemoModeHIConnectedLeft, RightButtonEnabled = DemoModeHIConnectedRight,
                LeftButtonSelectCommand = OnBatterySwitchLeftToggleCommand,
                RightButtonSelectCommand = OnBatterySwitchRightToggleCommand
            });

			// This row has no commands and no selected values; only its enabled flags follow RSSI
			// availability.
			HISettings.Add(new HISettingItemViewModel
			{
				Name = "RSSI (dB)",
				LeftButtonEnabled = RSSIAvailableLeft, RightButtonEnabled = RSSIAvailableRight
			});

            HIDeviceSettings.Clear();           

            // Selected follows HasDevice, but changes are enabled only for programs 2, 3 and 5 on
            // a connected demo instrument.
            HIDeviceSettings.Add(new HISettingItemViewModel
            {
                Name = "Has Device",
                LeftButtonSelected = HasDeviceLeft, RightButtonSelected = HasDeviceRight,
                LeftButtonEnabled = HasDeviceAdjustmentAllowedLeft, RightButtonEnabled = HasDeviceAdjustmentAllowedRight,
                LeftButtonSelectCommand = OnHasDeviceSwitchLeftToggleCommand,
                RightButtonSelectCommand = OnHasDeviceSwitchRightToggleCommand
            });

            // The device Connected switch is enabled only when the selected program's category is
            // Streamer.
            HIDeviceSettings.Add(new HISettingItemViewModel
            {
                Name = "Connected",
                LeftButtonSelected = IsDeviceConnectedLeft, RightButtonSelected = IsDeviceConnectedRight,
                LeftButtonEnabled = DemoModeHIConnectedHasStreamerDeviceLeft, RightButtonEnabled = DemoModeHIConnectedHasStreamerDeviceRight,
                LeftButtonSelectCommand = OnIsDeviceConnectedSwitchLeftToggleCommand,
                RightButtonSelectCommand = OnIsDeviceConnectedSwitchRightToggleCommand
            });

            HIAccessorySettings.Clear();

            // Accessory switches are enabled in demo mode whatever the instrument's state.
            HIAccessorySettings.Add(new HISettingItemViewModel
            {
                Name = "Remote Ctrl",
                LeftButtonSelected = IsRemoteControlPairedLeft,
                RightButtonSelected = IsRemoteControlPairedRight,
                LeftButtonEnabled = DemoMode,
                RightButtonEnabled = DemoMode,
                LeftButtonSelectCommand = OnIsRemoteControlPairedSwitchLeftToggleCommand,
                RightButtonSelectCommand = OnIsRemoteControlPairedSwitchRightToggleCommand
            });

            HIAccessorySettings.Add(new HISettingItemViewModel
            {
                Name = "BTB",
                LeftButtonSelected = IsBTBPairedLeft,
                RightButtonSelected = IsBTBPairedRight,
                LeftButtonEnabled = DemoMode,
                RightButtonEnabled = DemoMode,
                LeftButtonSelectCommand = OnIsBTBPairedSwitchLeftToggleCommand,
                RightButtonSelectCommand = OnIsBTBPairedSwitchRightToggleCommand
            });

            // Sections are added after all three lists are filled, so a new section never shows a
            // partly filled list.
            HISettingSections.Add(new HISettingSectionViewModel { Name = "Hearing Instruments", Settings = HISettings });
            HISettingSections.Add(new HISettingSectionViewModel { Name = "Devices", Settings = HIDeviceSettings });
            HISettingSections.Add(new HISettingSectionViewModel { Name = "Accessoires", Settings = HIAccessorySettings });
        }

		#endregion
    }

    /// <summary>
    /// Receives firmware update progress reports and keeps the latest one as a property that raises
    /// change notification.
    /// </summary>
    class FirmwareUpdateProgressObserver : NotifyPropertyChangedBase, IProgress<FirmwareUpdateProgress>
    {
        private FirmwareUpdateProgress firmwareUpdateProgress;
        public FirmwareUpdateProgress FirmwareUpdateProgress
        {
            get { return firmwareUpdateProgress; }

            // Only code in the same assembly can set the value directly; other callers go through
            // Report.
            internal set
            {
                firmwareUpdateProgress = value;
                RaisePropertyChanged(() => FirmwareUpdateProgress);
            }
        }

        /// <summary>
        /// Each report replaces the previous one and raises FirmwareUpdateProgress, so bindings
        /// always see the most recent report.
        /// </summary>
        public void Report(FirmwareUpdateProgress firmwareUpdateProgress)
        {
            FirmwareUpdateProgress = firmwareUpdateProgress;
        }
    }
}
