/*
 * A view model for a test screen that binds a view to the current hearing system's left and right
 * instruments. It exposes their connection state, microphone and device volumes, selected program
 * and RSSI, and applies user edits back to the instruments through MvvmCross commands. Change
 * events from the hearing model, both instruments and every program are turned into
 * RaisePropertyChanged calls, so the view re-reads the derived flags. A firmware update can also
 * be run on the left instrument. Its data comes either from a cloud flow (register device,
 * consent, fetch and download a package) or from an embedded JSON resource. Progress is reported
 * through a temporary observer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.HI;
using CyveZo.App.Accessory;
using CyveZo.App.Model.Managers;
using Persistence;
using CyveZo.App.Cloud;
using CyveZo.XPlatform.CloudCommonData.Models;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CommonDataFormatAPI;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;
using System.IO;
using CyveZo.XPlatform.Common;
using CyveZo.XPlatform.CloudAgentMobile;
using CyveZo.XPlatform.CloudAgentMobile.Models;
using CyveZo.XPlatform.Helpers;
using CyveZo.App.Model.FirmwareUpdate;
using Newtonsoft.Json;
using System.Reflection;
using Resources;

namespace Gandalf.ViewModels
{
	/// <summary>
	/// Shared state is the attached hearing system and its two cached instruments, which every
	/// getter and command reads, plus the firmware progress observer, which is non-null only while
	/// an update runs. The constructor attaches to the hearing model's current system. RSSI
	/// handlers are added only by BecomeActive or a hearing system change.
	/// </summary>
	public class TestVolumeViewModel : MvxViewModel
	{
		///<summary>    
		/// Command OnDemoModeSwitchTogglePressed.
		///</summary>
		public MvxCommand OnDemoModeSwitchToggleCommand { get; private set; }

		///<summary>    
		/// Command OnResetMicrophoneVolumePressed.
		///</summary>
		public MvxCommand OnResetMicrophoneVolumeCommand { get; private set; }

		///<summary>    
		/// Command OnResetDeviceVolumePressed.
		///</summary>
		public MvxCommand OnResetDeviceVolumeCommand { get; private set; }

		///<summary>    
		/// Command OnToggleMuteMicrophoneVolumePressed.
		///</summary>
		public MvxCommand<HearingInstrumentSide> OnToggleMuteMicrophoneVolumeCommand { get; private set; }

		///<summary>    
		/// Command OnToggleMuteDeviceVolumePressed.
		///</summary>
		public MvxCommand<HearingInstrumentSide> OnToggleMuteDeviceVolumeCommand { get; private set; }

		///<summary>    
		/// Command OnCurrentMicrophoneLeftVolumeSliderChanged.
		///</summary>
		public MvxCommand<float> OnCurrentMicrophoneLeftVolumeSliderChangedCommand { get; private set; }

		///<summary>    
		/// Command OnCurrentMicrophoneRightVolumeSliderChanged.
		///</summary>
		public MvxCommand<float> OnCurrentMicrophoneRightVolumeSliderChangedCommand { get; private set; }

		///<summary>    
		/// Command OnCurrentDeviceLeftVolumeSliderChanged.
		///</summary>
		public MvxCommand<float> OnCurrentDeviceLeftVolumeSliderChangedCommand { get; private set; }

		///<summary>    
		/// Command OnCurrentDeviceRightVolumeSliderChanged.
		///</summary>
		public MvxCommand<float> OnCurrentDeviceRightVolumeSliderChangedCommand { get; private set; }

		///<summary>    
		/// Command OnResetToFittedValues.
		///</summary>
		public MvxCommand OnResetToFittedValuesCommand { get; private set; }

		///<summary>    
		/// Command OnSelectedProgramChanged.
		///</summary>
		public MvxCommand<int> OnSelectedProgramChangedCommand { get; private set; }

		///<summary>    
		/// Command OnFirmwareUpdate.
		///</summary>
		public MvxCommand OnFirmwareUpdateCommand { get; private set; }

		///<summary>    
		/// Is Demo Mode switched on.
		///</summary>
		public bool DemoMode
		{
			get
			{
				// The value is read live from the hearing model. HearingModelPropertyChanged
				// re-raises it whenever the model reports a DemoMode change.
				return hearingModel.DemoMode;
			}
		}

		///<summary>    
		/// Minimum attenuation value.
		///</summary>
		public byte MinAttenuation
		{
			get
			{
				// The bounds are fixed here rather than read from an instrument. The upper bound
				// 255 is the largest byte, so any whole slider value between the two bounds
				// survives the byte casts in the slider handlers unchanged.
				return 1;
			}
		}

		///<summary>    
		/// Maximum attenuation value.
		///</summary>
		public byte MaxAttenuation
		{
			get
			{
				return 255;
			}
		}

		///<summary>    
		/// Returns the left hearing instrument object.
		///</summary>
		public IHearingInstrument Left
		{
			get
			{
				// Returns the cached instrument, which is replaced when the hearing system
				// changes. HearingInstrumentPropertyChanged raises this property for every tracked
				// change on the left side, so bindings to nested values such as volumes re-read
				// them.
				return hiLeft;
			}
		}

		///<summary>    
		/// Returns the right hearing instrument object.
		///</summary>
		public IHearingInstrument Right
		{
			get
			{
				return hiRight;
			}
		}

		///<summary>    
		/// Is any of hearing instruments connected.
		///</summary>
		public bool AnyConnectedHIs
		{
			get
			{
				// Delegated to the hearing system on every read. It is raised from both the left
				// and right branches of the instrument change handler.
				return hearingSystem.AnyConnectedHearingInstruments();
			}
		}

		///<summary>    
		/// Indicates, that left HI is connecting.
		///</summary>
		public bool ConnectingLeft
		{
			get
			{
				// Reads hearingSystem.Left rather than the cached hiLeft. After
				// AttachToHearingSystem both refer to the same instrument.
				return hearingSystem.Left.State == HearingInstrumentState.Connecting;
			}
		}

		///<summary>    
		/// Indicates, that right HI is connecting.
		///</summary>
		public bool ConnectingRight
		{
			get
			{
				return hearingSystem.Right.State == HearingInstrumentState.Connecting;
			}
		}

		///<summary>    
		/// Indicates, that left HI is connected.
		///</summary>
		public bool ConnectedLeft
		{
			get
			{
				return hearingSystem.Left.State == HearingInstrumentState.Connected;
			}
		}

		///<summary>    
		/// Indicates, that right HI is connected.
		///</summary>
		public bool ConnectedRight
		{
			get
			{
				return hearingSystem.Right.State == HearingInstrumentState.Connected;
			}
		}

		///<summary>    
		/// Indicates if reset the microphone volume control is allowed.
		///</summary>
		public bool ResetMicrophoneVolumeAllowed
		{
			get
			{
				// Compares both sides against their defaults even if only one instrument is
				// connected. Example: left connected at default and right disconnected but off
				// default gives true.
				return
                    AnyConnectedHIs && (
                        hiLeft.MicrophoneVolume != hiLeft.DefaultMicrophoneVolume ||
                        hiRight.MicrophoneVolume != hiRight.DefaultMicrophoneVolume);
			}
		}

		///<summary>    
		/// Indicates if microphone volume adjustment of a given hearing instrument is allowed.
		///</summary>
        private bool MicrophoneVolumeAdjustmentAllowed(IHearingInstrument hearingInstrument)
		{
			// Any state other than Connected gives false. A connected but muted microphone also
			// gives false, so the slider is disabled while muted.
			if (hearingInstrument.State == HearingInstrumentState.Connected)
			{
                return !hearingInstrument.MicrophoneVolume.Muted;
			}
			return false;
		}

		///<summary>    
		/// Indicates if microphone volume adjustment of left hearing instrument is allowed.
		///</summary>
		public bool MicrophoneVolumeAdjustmentAllowedLeft
		{
			get
			{
                // Uses the shared helper, which also requires the instrument to be unmuted, not
                // just connected.
                return MicrophoneVolumeAdjustmentAllowed(Left);
			}
		}

		///<summary>    
		/// Indicates if microphone volume adjustment of right hearing instrument is allowed.
		///</summary>
        public bool MicrophoneVolumeAdjustmentAllowedRight
		{
			get
			{
                return MicrophoneVolumeAdjustmentAllowed(Right);
			}
		}

		///<summary>    
		/// Is any of hearing instruments connected via Bluetooth.
		///</summary>
		public bool AnyConnectedDevices
		{
			get
			{
				return hearingSystem.AnyConnectedDevices();
			}
		}

		///<summary>    
		/// Indicates if reset the device volume control is allowed.
		///</summary>
		public bool ResetDeviceVolumeAllowed
		{
			get
			{
				// Same rule as the microphone reset, applied to the device volume pair.
				return
                    AnyConnectedHIs && (
                        hiLeft.DeviceVolume != hiLeft.DefaultDeviceVolume ||
                        hiRight.DeviceVolume != hiRight.DefaultDeviceVolume);
			}
		}
        
		///<summary>    
		/// Indicates if device volume adjustment of a given hearing instrument is allowed.
		///</summary>
        private bool DeviceVolumeAdjustmentAllowed(IHearingInstrument hearingInstrument)
		{
			// Gated on IsDeviceConnected rather than the instrument State. The device slider can
			// therefore be enabled or disabled independently of the microphone slider.
			if (hearingInstrument.IsDeviceConnected)
			{
                return !hearingInstrument.DeviceVolume.Muted;
			}
			return false;
		}

		///<summary>    
		/// Indicates if device volume adjustment of left hearing instrument is allowed.
		///</summary>
		public bool DeviceVolumeAdjustmentAllowedLeft
		{
			get
			{
                // Re-raised only when the left instrument reports a tracked change. A mute toggle
                // reaches here through its DeviceVolume change.
                return DeviceVolumeAdjustmentAllowed(Left);
			}
		}

		///<summary>    
		/// Indicates if device volume adjustment of right hearing instrument is allowed.
		///</summary>
        public bool DeviceVolumeAdjustmentAllowedRight
		{
			get
			{
                return DeviceVolumeAdjustmentAllowed(Right);
			}
		}

		///<summary>    
		/// Indicates if reset to the fitted values is allowed.
		///</summary>
		public bool ResetToFittedValuesAllowed
		{
			get
			{
				// There must be a paired HearingSystem with both hearing instruments connected in order to perform a reset.
				if (!hearingSystem.HearingSystemFullyConnected()) 
				{
					// A system that is not fully connected blocks the reset before any volume or
					// program is compared.
					return false;
				}
				// If the two hearing instruments have different programs activated in a Bijou setup, don't allow a reset. We cannot determine which program should be activated.
				if (hearingSystem.Configuration == HearingSystemConfiguration.Bijou && (hiLeft.SelectedProgramIndex != hiRight.SelectedProgramIndex))
				{
					return false;
				}
				// If all connected hearing instruments are at fitted values, do not allow the reset.
				bool trackingTestAtFittedValues = true;
				// The flag starts true and is cleared by any difference on any connected
				// instrument: microphone volume, device volume, or selected program settings.
				// Example: both volumes at defaults but a changed program gives false, so the
				// property returns true.
				foreach (IHearingInstrument hearingInstrument in hearingSystem.GetConnectedHearingInstruments())
				{
					if (hearingInstrument.MicrophoneVolume != hearingInstrument.DefaultMicrophoneVolume || hearingInstrument.DeviceVolume != hearingInstrument.DefaultDeviceVolume)
					{
						trackingTestAtFittedValues = false;
					}
					if (!hearingInstrument.IsSelectedProgramAtFittedValues())
                   {
                       trackingTestAtFittedValues = false;
                   }
                }
                // The result is inverted, so the reset is offered only when at least one value
                // differs from its fitted value.
                return !trackingTestAtFittedValues;
            }
        }

		///<summary>    
		/// Indicates if program selection is allowed.
		///</summary>
		public bool ProgramSelectionAllowed
		{
			get
			{
                // Program selection needs only one connected instrument, unlike the fitted-values
                // reset, which needs the full system.
                return AnyConnectedHIs;
			}
		}

		///<summary>    
		/// Returns the selected program index unified to range 0 to 3 and -1 if no program selected.
		///</summary>
        public int SelectedProgramIndexUnified
        {
			get
			{
				// Maps the instrument's ProgramIndex to a gap-free index by removing indices 4 and
				// 5. Indices 0 to 3 are kept, and 6 and 7 become 4 and 5. Example: index 6 gives
				// 4. Two paired instruments on different programs, an auto program, or no paired
				// instrument all give -1.
				if (hearingSystem.AnyPairedHearingInstruments())
				{
					// If two hearing instruments are paired and they have different programs selected, no program should be selected.
					if (hearingSystem.GetPairedHearingInstruments().Count == 2 && hiLeft.SelectedProgramIndex != hiRight.SelectedProgramIndex)
					{
						return -1;
					}

					// Only one paired instrument is read here. The check above has already
					// confirmed that two paired instruments share the same index.
					var hearingInstrument = hearingSystem.GetPairedHearingInstrument();

					ProgramIndex selectedProgramIndex = hearingInstrument.SelectedProgramIndex;

					if (hearingInstrument.SelectedProgram.IsAutoProgram)
					{
						return -1;
					}
					else
					{
						// Values below 4 pass through unchanged, while larger values are shifted
						// down by 2. OnSelectedProgramChanged applies the inverse mapping.
						return (int)selectedProgramIndex < 4 ? (int)selectedProgramIndex : (int)selectedProgramIndex - 2;
					}
				}

				return -1;
            }
        }

        private static uint ProgramEnvironmentId(IHearingInstrument hearingInstrument)
        {
            // Each program helper looks up the program at the instrument's current
            // SelectedProgramIndex through GetProgramForIndex and reads one field. It is
            // re-evaluated on every binding read.
            return hearingInstrument.GetProgramForIndex(hearingInstrument.SelectedProgramIndex).UnifiedEnvironmentId;
        }

		///<summary>    
		/// Returns the selected program environment UID of the left instrument. 0 if no program selected.
		///</summary>
        public uint ProgramEnvironmentIdLeft
        {
            get
            {
                return ProgramEnvironmentId(Left);
            }
        }

        ///<summary>    
        /// Returns the selected program environment UID of the right instrument. 0 if no program selected.
        ///</summary>
        public uint ProgramEnvironmentIdRight
        {
            get
            {
                return ProgramEnvironmentId(Right);
            }
        }

        public byte ProgramInputMode(IHearingInstrument hearingInstrument)
        {
            // The program's input mode is cast to a byte for binding. ProgramPropertyChanged
            // raises it for both sides when any program's InputMode changes.
            return (byte)hearingInstrument.GetProgramForIndex(hearingInstrument.SelectedProgramIndex).InputMode;
        }

        public byte ProgramInputModeLeft
        {
            get
            {
                return ProgramInputMode(Left);
            }
        }

        public byte ProgramInputModeRight
        {
            get
            {
                return ProgramInputMode(Right);
            }
        }

        private static string ProgramName(IHearingInstrument hearingInstrument)
        {
            // Raised per side when SelectedProgramIndex changes, and for both sides when any
            // attached program's Name changes.
            return hearingInstrument.GetProgramForIndex(hearingInstrument.SelectedProgramIndex).Name;
        }

		///<summary>    
		/// Returns the selected program name of the left instrument. Empty string if no program selected.
		///</summary>
        public string ProgramNameLeft
        {
            get
            {
                return ProgramName(Left);
            }
        }

		///<summary>    
		/// Returns the selected program name of the right instrument. Empty string if no program selected.
		///</summary>
        public string ProgramNameRight
        {
            get
            {
                return ProgramName(Right);
            }
        }

        private static byte ProgramCategory(IHearingInstrument hearingInstrument)
        {
            // The category is cast to a byte. As with the other program values, a change on one
            // program raises both sides.
            return (byte)hearingInstrument.GetProgramForIndex(hearingInstrument.SelectedProgramIndex).Category;
        }

		///<summary>    
		/// Returns the selected program category of the left instrument. 0 if no program selected.
		///</summary>
        public byte ProgramCategoryLeft
        {
            get
            {
                return ProgramCategory(Left);
            }
        }

		///<summary>    
		/// Returns the selected program category of the right instrument. 0 if no program selected.
		///</summary>
        public byte ProgramCategoryRight
        {
            get
            {
                return ProgramCategory(Right);
            }
        }

        ///<summary>    
        /// Firmware Update Allowed.
        ///</summary>        
        public bool FirmwareUpdateAllowed
        {
            get
            {
                // Requires all of the following: demo mode off, a Bijou or Monaural configuration,
                // the left instrument Idle or Connected, and no update already running. Only the
                // left instrument's state is checked. UpdateFirmware repeats the same gate when it
                // runs.
                if (!hearingModel.DemoMode)
                {
                    if (hearingSystem.Configuration == HearingSystemConfiguration.Bijou ||
                        hearingSystem.Configuration == HearingSystemConfiguration.Monaural)
                    {
                        if ((hearingSystem.Left.State == HearingInstrumentState.Idle) ||
                            (hearingSystem.Left.State == HearingInstrumentState.Connected))
                        {
                            if (!OngoingFirmwareUpdate)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }

        ///<summary>    
        /// OngoingFirmwareUpdate. True if any firmware update is currently running
        ///</summary>
        public bool OngoingFirmwareUpdate
        {
            get
            {
                // Delegated to the firmware update manager.
                // FirmwareUpdateProgressObserverPropertyChanged re-raises it on every progress
                // change.
                return firmwareUpdateManager.OngoingFirmwareUpdate();
            }
        }

        /// <summary>
        /// Set by AttachToHearingSystem. The getters, commands and RSSI subscription methods all
        /// read these three fields.
        /// </summary>
        IHearingSystem hearingSystem;
        IHearingInstrument hiLeft;
        IHearingInstrument hiRight;
        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
			// Replaces the cached instruments, then subscribes this view model to each instrument
			// and to every program in its AllPrograms at this moment. Finally it raises all
			// properties, because every derived value may differ on the new system.
			hearingSystem = newHearingSystem;

			hiLeft = hearingSystem.Left;
			hiRight = hearingSystem.Right;

			hiLeft.PropertyChanged += HearingInstrumentPropertyChanged;
			foreach (var program in hiLeft.AllPrograms)
			{
				program.PropertyChanged += ProgramPropertyChanged;
			}

			hiRight.PropertyChanged += HearingInstrumentPropertyChanged;
			foreach (var program in hiRight.AllPrograms)
			{
				program.PropertyChanged += ProgramPropertyChanged;
			}

			RaiseAllPropertiesChanged();
		}

        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            // Unsubscribes from the instruments of the system passed in, not from the cached
            // fields. Callers can therefore detach an old system after the fields have moved on.
            oldHearingSystem.Left.PropertyChanged -= HearingInstrumentPropertyChanged;
            foreach (var program in oldHearingSystem.Left.AllPrograms)
            {
                program.PropertyChanged -= ProgramPropertyChanged;
            }

            oldHearingSystem.Right.PropertyChanged -= HearingInstrumentPropertyChanged;
            foreach (var program in oldHearingSystem.Right.AllPrograms)
            {
                program.PropertyChanged -= ProgramPropertyChanged;
            }
        }

        public TestVolumeViewModel(IHearingModel hearingModel, IPersistenceManager persistenceManager, IFirmwareUpdateManager firmwareUpdateManager, IDeviceLocaleManager deviceLocaleManager)
        {
            // Only the locale manager is null-checked. A null hearing model fails at the event
            // subscription below.
            this.hearingModel = hearingModel;
            this.persistenceManager = persistenceManager;
            this.firmwareUpdateManager = firmwareUpdateManager;
            _deviceLocaleManager = deviceLocaleManager ?? throw new ArgumentNullException(nameof(deviceLocaleManager));

            // Command OnDemoModeSwitchTogglePressed.
            OnDemoModeSwitchToggleCommand = new MvxCommand(OnDemoModeSwitchToggle);

            // Command OnResetMicrophoneVolumePressed.
            OnResetMicrophoneVolumeCommand = new MvxCommand(OnResetMicrophoneVolume);

            // Command OnResetDeviceVolumePressed.
            OnResetDeviceVolumeCommand = new MvxCommand(OnResetDeviceVolume);

            // Command OnToggleMuteMicrophoneVolumePressed.
            OnToggleMuteMicrophoneVolumeCommand = new MvxCommand<HearingInstrumentSide>(OnToggleMuteMicrophoneVolume);

            // Command OnToggleMuteDeviceVolumePressed.
            OnToggleMuteDeviceVolumeCommand = new MvxCommand<HearingInstrumentSide>(OnToggleMuteDeviceVolume);

            // Command OnCurrentMicrophoneLeftVolumeSliderChanged.
            OnCurrentMicrophoneLeftVolumeSliderChangedCommand = new MvxCommand<float>(OnCurrentMicrophoneLeftVolumeSliderChanged);

            // Command OnCurrentMicrophoneRightVolumeSliderChanged.
            OnCurrentMicrophoneRightVolumeSliderChangedCommand = new MvxCommand<float>(OnCurrentMicrophoneRightVolumeSliderChanged);

            // Command OnCurrentDeviceLeftVolumeSliderChanged.
            OnCurrentDeviceLeftVolumeSliderChangedCommand = new MvxCommand<float>(OnCurrentDeviceLeftVolumeSliderChanged);

            // Command OnCurrentDeviceRightVolumeSliderChanged.
            OnCurrentDeviceRightVolumeSliderChangedCommand = new MvxCommand<float>(OnCurrentDeviceRightVolumeSliderChanged);

            // Command OnResetToFittedValues.
            OnResetToFittedValuesCommand = new MvxCommand(OnResetToFittedValues);

            // Command OnSelectedProgramChanged.
            OnSelectedProgramChangedCommand = new MvxCommand<int>(OnSelectedProgramChanged);
			
            // Command OnFirmwareUpdate.
            OnFirmwareUpdateCommand = new MvxCommand(async () => await OnFirmwareUpdate());

			// Both hearing model subscriptions are made before attaching, so a system change
			// arriving afterwards is handled. They are removed again in ViewDestroy when the view
			// is finishing.
			hearingModel.PropertyChanged += HearingModelPropertyChanged;

			hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;

			// The initial attach starts no RSSI subscription. That waits for BecomeActive.
			AttachToHearingSystem(hearingModel.CurrentHearingSystem);
        }

		~TestVolumeViewModel()
		{
			StopSubscriptions();
			DetachFromHearingSystem(hearingSystem);
		}

		private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
		{
			// StopSubscriptions must run before AttachToHearingSystem, because it reads hiLeft and
			// hiRight. Run later, it would remove the handlers from the new instruments and leave
			// them on the old ones. RSSI handlers are restarted here even if the view was
			// inactive.
			StopSubscriptions();
			DetachFromHearingSystem(oldHearingSystem);
			AttachToHearingSystem(newHearingSystem);
			StartSubscriptions();
		}

		public override void ViewDestroy(bool viewFinishing = true)
		{
			// Teardown is skipped when the view is not finishing, so the subscriptions survive a
			// view being recreated.
			if (viewFinishing)
			{
				hearingModel.PropertyChanged -= HearingModelPropertyChanged;
				hearingModel.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;
				StopSubscriptions();
				DetachFromHearingSystem(hearingSystem);
			}
			base.ViewDestroy(viewFinishing);
		}

		private void HearingModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
			// Only a DemoMode change is forwarded. FirmwareUpdateAllowed depends on it as well, so
			// it is raised too.
			if (e.PropertyName == PropertyUtility.GetPropertyName(() => hearingModel.DemoMode))
			{
				RaisePropertyChanged(() => DemoMode);

				RaisePropertyChanged(() => FirmwareUpdateAllowed); 
			}
		}

		private void HearingInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var hi = sender as IHearingInstrument;

			// Only the listed instrument properties trigger updates. Any other property change on
			// an instrument is ignored.
			if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.State) ||
				e.PropertyName == PropertyUtility.GetPropertyName(() => hi.ConnectingProgress) ||
				e.PropertyName == PropertyUtility.GetPropertyName(() => hi.BatteryLevel) ||
				e.PropertyName == PropertyUtility.GetPropertyName(() => hi.MicrophoneVolume) ||
				e.PropertyName == PropertyUtility.GetPropertyName(() => hi.DeviceVolume) ||
				e.PropertyName == PropertyUtility.GetPropertyName(() => hi.IsDeviceConnected) ||
				e.PropertyName == PropertyUtility.GetPropertyName(() => hi.GainInfo) ||
				e.PropertyName == PropertyUtility.GetPropertyName(() => hi.SelectedProgramIndex))
			{
				// The side comes from the sending instrument. Left raises the left-specific
				// properties plus the shared ones, then returns before the right branch.
				if (hi.Side == HearingInstrumentSide.Left)
				{
					RaisePropertyChanged(() => Left);

					RaisePropertyChanged(() => AnyConnectedHIs);

					RaisePropertyChanged(() => ConnectingLeft);

					RaisePropertyChanged(() => ConnectedLeft);

					RaisePropertyChanged(() => AnyConnectedHIs);

					RaisePropertyChanged(() => ResetMicrophoneVolumeAllowed);

					RaisePropertyChanged(() => MicrophoneVolumeAdjustmentAllowedLeft);

					RaisePropertyChanged(() => AnyConnectedDevices);

					RaisePropertyChanged(() => ResetDeviceVolumeAllowed);

					RaisePropertyChanged(() => DeviceVolumeAdjustmentAllowedLeft);

					RaisePropertyChanged(() => ResetToFittedValuesAllowed);

					RaisePropertyChanged(() => ProgramSelectionAllowed);

					RaisePropertyChanged(() => SelectedProgramIndexUnified);

					RaisePropertyChanged(() => ProgramEnvironmentIdLeft);

					RaisePropertyChanged(() => ProgramInputModeLeft);

					RaisePropertyChanged(() => ProgramNameLeft);

					RaisePropertyChanged(() => ProgramCategoryLeft);

					RaisePropertyChanged(() => FirmwareUpdateAllowed); 
					return;
				}

				// Any side other than Left reaches this branch, which raises the right-specific
				// properties plus the same shared ones.
				RaisePropertyChanged(() => Right);

				RaisePropertyChanged(() => AnyConnectedHIs);

				RaisePropertyChanged(() => ConnectingRight);

				RaisePropertyChanged(() => ConnectedRight);

				RaisePropertyChanged(() => ResetMicrophoneVolumeAllowed);

				RaisePropertyChanged(() => MicrophoneVolumeAdjustmentAllowedRight);

				RaisePropertyChanged(() => AnyConnectedDevices);

				RaisePropertyChanged(() => ResetDeviceVolumeAllowed);

				RaisePropertyChanged(() => DeviceVolumeAdjustmentAllowedRight);

				RaisePropertyChanged(() => ResetToFittedValuesAllowed);

				RaisePropertyChanged(() => ProgramSelectionAllowed);

				RaisePropertyChanged(() => SelectedProgramIndexUnified);

				RaisePropertyChanged(() => ProgramEnvironmentIdRight);

				RaisePropertyChanged(() => ProgramInputModeRight);

				RaisePropertyChanged(() => ProgramNameRight);

				RaisePropertyChanged(() => ProgramCategoryRight);
				
				RaisePropertyChanged(() => FirmwareUpdateAllowed); 
			}
		}

		private void ProgramPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A program's sender is not matched to an instrument, so each change raises the
			// property for both sides. A binding re-reads the value even if its own side did not
			// change.
			var program = sender as IProgram;

			if (e.PropertyName == PropertyUtility.GetPropertyName(() => program.UnifiedEnvironmentId))
			{
				RaisePropertyChanged(() => ProgramEnvironmentIdLeft);

				RaisePropertyChanged(() => ProgramEnvironmentIdRight);
			}

			if (e.PropertyName == PropertyUtility.GetPropertyName(() => program.InputMode))
			{
				RaisePropertyChanged(() => ProgramInputModeLeft);

				RaisePropertyChanged(() => ProgramInputModeRight);
			}

			if (e.PropertyName == PropertyUtility.GetPropertyName(() => program.Name))
			{
				RaisePropertyChanged(() => ProgramNameLeft);

				RaisePropertyChanged(() => ProgramNameRight);
			}

			if (e.PropertyName == PropertyUtility.GetPropertyName(() => program.Category))
			{
				RaisePropertyChanged(() => ProgramCategoryLeft);

				RaisePropertyChanged(() => ProgramCategoryRight);
			}

		}

		/// <summary>
		/// Each value is written only by OnRSSIUpdate and holds the latest reading per side.
		/// </summary>
		public RSSIInfo RSSILeft { get; set; }
		public RSSIInfo RSSIRight { get; set; }

		///<summary>    
		/// RSSI Updated.
		///</summary>
		private void OnRSSIUpdate(object sender, RssiUpdatedEventArgs e)
		{
			var hi = sender as IHearingInstrument;

			// Runs only while StartSubscriptions has added this handler to the instrument's
			// RSSIUpdated event.
			logger.Trace("RSSI Updated({0}): {1}", hi.Side, e.RSSIInfo);

			// Any side other than Left updates the right value.
			if (hi.Side == HearingInstrumentSide.Left)
			{
				RSSILeft = e.RSSIInfo;
				RaisePropertyChanged(() => RSSILeft);
			}
			else
			{
				RSSIRight = e.RSSIInfo;
				RaisePropertyChanged(() => RSSIRight);
			}
		}

		/// <summary>
		/// One logger is shared by all instances. It traces RSSI updates and the cloud flow.
		/// </summary>
		private static readonly ILogger logger = LogProvider.LogManager.GetLogger<TestVolumeViewModel>();

        ///<summary>    
        /// OnDemoModeSwitchToggle Pressed.
        ///</summary>
		private void OnDemoModeSwitchToggle()
		{
			// Only the model is flipped. The view is notified through HearingModelPropertyChanged.
			hearingModel.DemoMode = !hearingModel.DemoMode;
		}

        ///<summary>    
        /// OnResetMicrophoneVolume Pressed.
        ///</summary>
		private void OnResetMicrophoneVolume()
		{
			// Acts on paired instruments, whereas the fitted-values reset acts on connected ones.
			// Each instrument's volume is set to its own default.
			foreach (var hi in hearingSystem.GetPairedHearingInstruments())
			{
				hi.MicrophoneVolume = hi.DefaultMicrophoneVolume;
			}
		}

		///<summary>    
		/// OnResetDeviceVolume Pressed.
		///</summary>
		private void OnResetDeviceVolume()
		{
			foreach (var hi in hearingSystem.GetPairedHearingInstruments())
			{
				hi.DeviceVolume = hi.DefaultDeviceVolume;
			}
		}

        ///<summary>    
        /// OnToggleMuteMicrophoneVolume Pressed.
        ///</summary>
        private void OnToggleMuteMicrophoneVolume(HearingInstrumentSide hearingSide)
        {
            // Any side other than Left selects the right instrument. The volume is read, its Muted
            // flag flipped, and assigned back, so the change goes through the instrument's setter.
            var hearingInstrument = hearingSide == HearingInstrumentSide.Left ? hiLeft : hiRight;
            var volume = hearingInstrument.MicrophoneVolume;
            volume.Muted = !volume.Muted;
            hearingInstrument.MicrophoneVolume = volume;
        }

		///<summary>    
		/// OnToggleMuteDeviceVolume Pressed.
		///</summary>
		private void OnToggleMuteDeviceVolume(HearingInstrumentSide hearingSide)
		{
            var hearingInstrument = hearingSide == HearingInstrumentSide.Left ? hiLeft : hiRight;
            var volume = hearingInstrument.DeviceVolume;
            volume.Muted = !volume.Muted;
            hearingInstrument.DeviceVolume = volume;
        }

        ///<summary>    
        /// OnCurrentMicrophoneLeftVolumeSliderChanged.
        ///</summary>
		private void OnCurrentMicrophoneLeftVolumeSliderChanged(float value)
        {
            // The float from the slider is truncated by the byte cast, so 37.8 becomes 37. Writing
            // the whole volume back through the setter raises the change that the instrument
            // handler relays.
            var leftVolume = hiLeft.MicrophoneVolume;
            leftVolume.CurrentVolume = (byte)value;
            hiLeft.MicrophoneVolume = leftVolume;
        }

        ///<summary>    
        /// OnCurrentMicrophoneRightVolumeSliderChanged.
        ///</summary>
		private void OnCurrentMicrophoneRightVolumeSliderChanged(float value)
        {
            // Same read, modify and assign pattern as the left microphone handler, applied to the
            // right instrument.
            var rightVolume = hiRight.MicrophoneVolume;
            rightVolume.CurrentVolume = (byte)value;
            hiRight.MicrophoneVolume = rightVolume;
        }

        ///<summary>    
        /// OnCurrentDeviceLeftVolumeSliderChanged.
        ///</summary>
		private void OnCurrentDeviceLeftVolumeSliderChanged(float value)
        {
            // Same pattern as the microphone handlers, applied to the left device volume.
            var leftVolume = hiLeft.DeviceVolume;
            leftVolume.CurrentVolume = (byte)value;
            hiLeft.DeviceVolume = leftVolume;
        }

        ///<summary>    
        /// OnCurrentDeviceRightVolumeSliderChanged.
        ///</summary>
		private void OnCurrentDeviceRightVolumeSliderChanged(float value)
        {
            // Same pattern, applied to the right device volume.
            var rightVolume = hiRight.DeviceVolume;
            rightVolume.CurrentVolume = (byte)value;
            hiRight.DeviceVolume = rightVolume;
        }

        ///<summary>    
        /// OnResetToFittedValuesPressed.
        ///</summary>
        private void OnResetToFittedValues()
        {
			// Volumes are written only when they differ from their defaults, so unchanged
			// instruments get no setter call. The selected program is reset on every connected
			// instrument, whatever its state.
			foreach (IHearingInstrument hi in hearingSystem.GetConnectedHearingInstruments())
			{
				if (hi.MicrophoneVolume != hi.DefaultMicrophoneVolume)
				{
					hi.MicrophoneVolume = hi.DefaultMicrophoneVolume;
				}
				if (hi.DeviceVolume != hi.DefaultDeviceVolume)
				{
					hi.DeviceVolume = hi.DefaultDeviceVolume;
				}

                hi.ResetSelectedProgramToFittedValues(true);
			}

			// Raised explicitly because the volume and program writes above may not all come back
			// as tracked instrument changes.
			RaisePropertyChanged(() => ResetToFittedValuesAllowed);
		}

		///<summary>    
		/// OnSelectedProgramChanged.
		///</summary>
        private void OnSelectedProgramChanged(int value)
        {
			foreach (var hearingInstrument in hearingSystem.GetPairedHearingInstruments())
			{
				ProgramIndex selectedProgramIndex;

				// Inverse of SelectedProgramIndexUnified. Values 0 to 3 map directly, and 4 and
				// above skip indices 4 and 5. Example: 5 selects ProgramIndex 7.
				if (value < 4)
				{
					selectedProgramIndex = (ProgramIndex)value;
				}
				else
				{
					selectedProgramIndex = (ProgramIndex)(value + 2);
				}

				// AllPrograms is indexed by the mapped program index. Only an available program is
				// applied.
				if (hearingInstrument.AllPrograms[(int)selectedProgramIndex].IsAvailable)
				{
					hearingInstrument.SelectedProgramIndex = selectedProgramIndex;
				}
				else
				{
					// If the program is unavailable, nothing is written. Instead a
					// SelectedProgramIndex change is raised by hand, so bound views re-read the
					// instrument's current selection.
					HearingInstrumentPropertyChanged(hearingInstrument, new PropertyChangedEventArgs(PropertyUtility.GetPropertyName(() => hearingInstrument.SelectedProgramIndex)));
				}
			}
		}

        private void FirmwareUpdateProgressObserverPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every progress change re-raises the phase, the ongoing flag, the allowed flag, the
            // percentage and the time estimate.
            RaisePropertyChanged(() => FirmwareUpdatePhase);

            RaisePropertyChanged(() => OngoingFirmwareUpdate);

            RaisePropertyChanged(() => FirmwareUpdateAllowed);

            RaisePropertyChanged(() => FirmwareUpdatePercentageCompleted);

            RaisePropertyChanged(() => FirmwareUpdateEstimatedTimeToComplete);
        }

        /// <summary>
        /// Keys for persisted user settings. The device key stores the id from cloud registration,
        /// and the RFU key stores the last firmware package id.
        /// </summary>
        private readonly string DeviceIdSettingKey = "test.volume.viewmodel.device.id";
        private readonly string RFUIdSettingKey = "test.volume.viewmodel.rfu.id";

        IPersistenceManager persistenceManager;
        IHearingModel hearingModel;
        IFirmwareUpdateManager firmwareUpdateManager;
        readonly IDeviceLocaleManager _deviceLocaleManager;

        FirmwareUpdateProgressObserver firmwareUpdateProgressObserver;
        string deviceID;
        string rfuId;
        /// <summary>
        /// Passed to device registration and both consent calls.
        /// </summary>
        const string language = "EN-US";

        /// <summary>
        /// Builds the cloud description of one instrument. The Bluetooth address bytes are cut to
        /// their first six bytes and base64-encoded. The brand maps to 1 for CyveZo and 2 for any
        /// other brand.
        /// </summary>
        HearingInstrumentDataModel CreateHIDataModel(IHearingInstrument hi)
        {
            HearingInstrumentDataModel hiDataModel = new HearingInstrumentDataModel();

            byte[] bluetoothAddressBytes, hiidBytes;
            // BitConverter lays the address out in machine byte order. On a little-endian machine
            // the six kept bytes are the least significant ones.
            bluetoothAddressBytes = BitConverter.GetBytes(hi.Info.BluetoothAddress);
            Array.Resize(ref bluetoothAddressBytes, 6);
            var bluetoothaddressBase64 = ConversionHelpers.GetBase64StringFromBytes(bluetoothAddressBytes);
            hiidBytes = hi.Info.HIID;
            var hiidBytesBase64 = ConversionHelpers.GetBase64StringFromBytes(hiidBytes);

            hiDataModel.EarSide = ((hi.Side == HearingInstrumentSide.Left) ? EarSide.L : EarSide.R);
            hiDataModel.BTAddress = bluetoothaddressBase64;
            hiDataModel.HIID = hiidBytesBase64;
            hiDataModel.BrandId = ((hi.Info.ProductInfo.Brand == ProductInformationBrand.CyveZo) ? 1 : 2);
            hiDataModel.CustomerCode = 0;
            hiDataModel.DeviceName = "";
            hiDataModel.FirmwareVersion = hi.Info.FirmwareRevision;
            hiDataModel.IsRFUEnabled = hi.IsRFUEnabled;
            hiDataModel.IsRFTEnabled = hi.IsRFTEnabled;
            // The last fitted id is reduced to its timestamp by LastFittedIDUtility before it is
            // sent.
            hiDataModel.LastFittedID = LastFittedIDUtility.ExtractTimestampFromLastFittedID(hi.LastFittedId);

            return hiDataModel;
        }

        private async Task RegisterMobileDevice(HearingInstrumentDataModel leftHIDataModel, HearingInstrumentDataModel rightHIDataModel)
        {
            // Every device field except the id and language is fixed here. The id is the value
            // currently held in the deviceID field.
            MobileDeviceWithHearingInstruments MobilDevice = new MobileDeviceWithHearingInstruments()
            {
                DeviceID = deviceID,
                Language = language,
                Manufacturer = "Samsung",
                OSVersion = "Android45",
                Platform = CyveZo.XPlatform.CloudCommonData.Platform.Android,
                PNSHandle = "12345678923456789",
                Model = "S5",
                DeviceType = "Phone"
            };
            // Right is added before left, and a null model is left out. The firmware path passes
            // only a left model.
            MobilDevice.HearingInstruments = new List<HearingInstrumentDataModel>();
            if (null != rightHIDataModel)
            {
                MobilDevice.HearingInstruments.Add(rightHIDataModel);
            }
            if (null != leftHIDataModel)
            {
                MobilDevice.HearingInstruments.Add(leftHIDataModel);
            }

            // The id returned by the cloud replaces the field. UpdateFirmware then persists it.
            deviceID = await CloudAgent.RegisterMobileDeviceAsync(MobilDevice);
            logger.Trace("DeviceID: {0}", deviceID);
        }

        private async Task HandleConsent(HearingInstrumentDataModel leftHIDataModel, HearingInstrumentDataModel rightHIDataModel)
        {
            // The cloud calls take the right model before the left. The current deviceID and the
            // device's country code are sent along.
            ConsentModel consentModelLatest = await CloudAgent.GetLatestConsentAsync(language, rightHIDataModel, leftHIDataModel, deviceID, _deviceLocaleManager.CountryCode);
            logger.Trace("Consent status is: {0}", consentModelLatest.Status);
            // Any status other than Accepted or Declined is answered by submitting Accepted. A
            // consent already accepted or declined is left as it is.
            if ((consentModelLatest.Status != ConsentStatus.Accepted) && (consentModelLatest.Status != ConsentStatus.Declined))
            {
                await CloudAgent.SubmitPatientConsent("", consentModelLatest.ConsentID, ConsentStatus.Accepted, rightHIDataModel, leftHIDataModel, deviceID, language, "", _deviceLocaleManager.CountryCode);
            }
        }

        private async Task<FirmwareUpdateData> GetFirmwareUpdateData(HearingInstrumentDataModel hiDataModel)
        {
            HearingInstrumentDataModel leftHIDataModel = null;
            HearingInstrumentDataModel rightHIDataModel = null;
            // The single model goes into the slot matching its ear side, and the other slot stays
            // null for the cloud calls.
            if (hiDataModel.EarSide == CyveZo.XPlatform.Common.EarSide.L)
            {
                leftHIDataModel = hiDataModel;
            }
            else
            {
                rightHIDataModel = hiDataModel;
            }
            var rfuList = await CloudAgent.GetRFUHIStatusAsync(rightHIDataModel, leftHIDataModel, deviceID);
            // Only entries of the firmware update type are followed. Each one found stores its id
            // in the field and the persisted setting before downloading.
            foreach (var rfu in rfuList)
            {
                if (rfu.RFUType == RemotePackageDataTypeRFU.FirmwareUpdate)
                {
                    rfuId = rfu.RFUID;
                    logger.Trace("RfuId: {0}", rfuId);
                    persistenceManager.SetUserSetting(RFUIdSettingKey, rfuId);

                    var rfu_in = await CloudAgent.DownloadRFUAsync(rfuId, rightHIDataModel, leftHIDataModel);
                    RemoteFirmwareUpdatePackage rfuPackage = new RemoteFirmwareUpdatePackage();
                    // The downloaded package data is deserialized into its contents. Each content
                    // payload is then deserialized as firmware package data.
                    rfuPackage.DeSerializeData(rfu_in.PackageData);

                    foreach (var pckData in rfuPackage.PackageContents)
                    {
                        FirmwareUpdatePackageData fwPckData = Serializer.Deserialize<FirmwareUpdatePackageData>(pckData.PayLoadContent);
                        // The first payload that passes IsRFUPackageDataValid and has the firmware
                        // update type ends the search and returns its firmware data.
                        if (fwPckData.IsRFUPackageDataValid() && (pckData.RfuType == RemotePackageDataTypeRFU.FirmwareUpdate))
                        {
                            return fwPckData.FirmwareData;
                         }
                    }
                }
            }
           // Reached when the list is empty or no downloaded package holds a valid firmware
           // payload. UpdateFirmware then skips the update.
           return null;
        }

        private async Task UpdateRfuStatusAsync(HearingInstrumentDataModel hiDataModel, RemotePackageDataTypeRFU type, RFUStatus status)
        {
            // The status record uses the RFU id last stored by GetFirmwareUpdateData or loaded
            // from settings.
            var rfu = new RemoteFirmwareUpdateDataModel()
            {
                HearingInstrument = hiDataModel,
                RFUID = rfuId,
                RFUType = type,
                Status = status,
                TargetedFirmwareVersion = ""
            };
            await CloudAgent.UpdateRFUHIStatusAsync(rfu);
        }

        private async Task UpdateFirmware()
        {
            // Repeats the FirmwareUpdateAllowed gate at run time, because the command is created
            // without a can-execute check. Only the left instrument is updated.
            if (!hearingModel.DemoMode)
            {
                if (hearingSystem.Configuration == HearingSystemConfiguration.Bijou ||
                    hearingSystem.Configuration == HearingSystemConfiguration.Monaural)
                {
                    if ((hearingSystem.Left.State == HearingInstrumentState.Idle) ||
                        (hearingSystem.Left.State == HearingInstrumentState.Connected))
                    {
                        if (!OngoingFirmwareUpdate)
                        {
                            var hi = hearingSystem.Left;
                            FirmwareUpdateData fwData;
                            // One specific serial number takes the cloud path. Any other
                            // instrument reads firmware data from an embedded resource instead.
                            if (hearingSystem.Left.Info.SerialNumber == "1600805240")
                            {
                                HearingInstrumentDataModel leftHIDataModel = CreateHIDataModel(hearingSystem.Left);

                                // The stored device and RFU ids are restored into the fields
                                // before any cloud call uses them.
                                deviceID = persistenceManager.GetUserSettingAsString(DeviceIdSettingKey);
                                rfuId = persistenceManager.GetUserSettingAsString(RFUIdSettingKey);

                                // Registration runs only when the stored device id is empty.
                                // Otherwise the stored id is reused.
                                if (deviceID == "")
                                {
                                    await RegisterMobileDevice(leftHIDataModel, null);
                                    persistenceManager.SetUserSetting(DeviceIdSettingKey, deviceID);
                                }
                                // Consent is handled before the package query, with only the left
                                // model.
                                await HandleConsent(leftHIDataModel, null);

                                fwData = await GetFirmwareUpdateData(leftHIDataModel);
                            }
                            else
                            {
                                Assembly assembly = typeof(Strings).GetTypeInfo().Assembly;

                                // The resource is read from the assembly that defines Strings and
                                // deserialized directly as firmware update data.
                                using (var streamReader = new StreamReader(assembly.GetManifestResourceStream("Resources.L674P674C40_OK.json")))
                                {
                                    fwData = JsonConvert.DeserializeObject<FirmwareUpdateData>(streamReader.ReadToEnd());
                                }
                            }

                            // Null firmware data ends the update silently.
                            if (null != fwData)
                            {
                                // While the observer is set, the three progress properties read
                                // from it instead of returning their defaults.
                                firmwareUpdateProgressObserver = new FirmwareUpdateProgressObserver();

                                firmwareUpdateProgressObserver.PropertyChanged += FirmwareUpdateProgressObserverPropertyChanged;

                                // A FirmwareUpdateException is caught so that the observer is
                                // still unsubscribed and cleared below. Other exceptions leave
                                // this method early.
                                try
                                {
                                    await firmwareUpdateManager.ApplyFirmwareUpdateAsync(hearingSystem.Left.Info.HIID, fwData, firmwareUpdateProgressObserver);
                                }
                                catch (FirmwareUpdateException)
                                {
                                }

                                firmwareUpdateProgressObserver.PropertyChanged -= FirmwareUpdateProgressObserverPropertyChanged;

                                // Once cleared, the phase, percentage and time properties fall
                                // back to their defaults.
                                firmwareUpdateProgressObserver = null;


                                if (hearingSystem.Left.Info.SerialNumber == "1600805240")
                                {
                                    HearingInstrumentDataModel leftHIDataModel = CreateHIDataModel(hearingSystem.Left);
                                }
                            }
                        }
                    }
                }
            }
        }

        private async Task OnFirmwareUpdate()
        {
            // Runs from the command's async lambda. Exceptions not caught in UpdateFirmware
            // surface there.
            await UpdateFirmware();
        }

        public FirmwareUpdateManagerFirmwareUpdatePhase FirmwareUpdatePhase
        {
            get
            {
                if (firmwareUpdateProgressObserver == null)
                {
                    // No observer means no update is running from this view model, so the phase
                    // reported is Unkown.
                    return FirmwareUpdateManagerFirmwareUpdatePhase.Unkown;
                }
                return firmwareUpdateProgressObserver.FirmwareUpdateProgress.Phase;
            }
        }

        public double FirmwareUpdatePercentageCompleted
        {
            get
            {
                if (firmwareUpdateProgressObserver == null)
                {
                    // Without an observer the percentage reads 1.0 rather than 0.
                    return 1.0;
                }
                return firmwareUpdateProgressObserver.FirmwareUpdateProgress.PercentageCompleted;
            }
        }

        public int FirmwareUpdateEstimatedTimeToComplete
        {
            get
            {
                if (firmwareUpdateProgressObserver == null)
                {
                    // Without an observer the estimated time reads 0.
                    return 0;
                }
                return firmwareUpdateProgressObserver.FirmwareUpdateProgress.EstimatedTimeToComplete;
            }
        }

		///<summary>    
		/// Switch off the rssi subscription.
		///</summary>
		private void StopSubscriptions()
		{
			// Reads the cached instruments. It must run while they still refer to the system whose
			// handlers are being removed.
			hiLeft.RSSIUpdated -= OnRSSIUpdate;
			hiRight.RSSIUpdated -= OnRSSIUpdate;
		}

		///<summary>    
		/// Switch on the rssi subscription.
		///</summary>
		private void StartSubscriptions()
		{
			// Each call adds one more handler per instrument. Calling it twice without
			// StopSubscriptions delivers every RSSI update twice.
			hiLeft.RSSIUpdated += OnRSSIUpdate;
			hiRight.RSSIUpdated += OnRSSIUpdate;
		}

		///<summary>    
		/// BecomeActive.
		///</summary>
		public void BecomeActive()
		{
			StartSubscriptions();

            // Raised on activation so the reset button reflects values that may have changed while
            // the view was inactive.
            RaisePropertyChanged(() => ResetToFittedValuesAllowed);
		}

		///<summary>    
		/// BecomeInactive.
		///</summary>
		public void BecomeInactive()
		{
			// Removes only the RSSI handlers. Instrument and program change handlers stay attached
			// while the view is inactive.
			StopSubscriptions();
		}
	}
}
