/*
 * Builds the pre-call checklist for live assistance, with one status row each for hearing-aid
 * connection, hearing-aid battery, phone battery, internet, microphone, camera, phone-call
 * permission and, on Android 14 or above, full-screen notifications. The constructor reads every
 * status once, fills each row, reports a checklist-opened tracking event and starts the permission
 * rules in the background. Event handlers for connectivity, phone battery, charging and the
 * hearing instruments then refresh their own rows. Permission rows are refreshed only when
 * DidBecomeActiveCommand runs. Subscriptions are made in the constructor and are removed in
 * ViewDestroy when the view is finishing.
 */
using System;
using System.ComponentModel;
using CyveZo.App.Model;
using CyveZo.App.Persistence;
using Gandalf.Managers.VoipManager;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging.Abstractions;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using Rules = Gandalf.Managers.StartupManager.Rules;
using Gandalf.Managers.StartupManager;
using Gandalf.Constants;
using Persistence;
using CyveZo.App.Common.Logging;
using MvvmCross.Commands;
using CyveZo.XPlatform.RemoteCommunication.Contracts;
using Gandalf.Managers;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Events;
using Gandalf.ViewModels.Common;
using Gandalf.Classes;
using Gandalf.ViewModels.Common.Factories;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Devices;
using System.Linq;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.ViewModels.OpenTok
{
	/// <summary>
	/// View model for the live assistance checklist page; each row is a
	/// LiveAssistanceChecklistItemViewModel created once and then updated in place.
	/// </summary>
	public class LiveAssistanceChecklistViewModel : MvxViewModel
	{
		private HeaderViewModel _header;
		private readonly ICrossPlatformPermissions _crossPlatformPermissions;
		private readonly IVoipPermissionsBadgeManager _permissionsBadgeManager;
		private readonly ITracker _tracker;
		private readonly IPersistenceManager _persistenceManager;
		/// <summary>
		/// Shared startup rule; besides running its permission flow, its
		/// IsShowingLiveAssistanceChecklist flag is set by this page's constructor and view
		/// lifecycle.
		/// </summary>
		private readonly Rules.LiveAssistancePermissionRule _permissionRule;
		private readonly Rules.LiveAssistancePermissionUpdateToSdk31Rule _liveAssistancePermissionUpdateToSdk31Rule;
		private readonly IHearingModel _model;
		private readonly IDroidVoipCallingPrepManager _droidVoipCallingPrepManager;
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<LiveAssistanceChecklistViewModel>();
		/// <summary>
		/// Current hearing system; replaced by AttachToHearingSystem whenever the model switches
		/// systems, and read by nearly every status check.
		/// </summary>
		private IHearingSystem _hearingSystem;
		private readonly IMvxNavigationService _navigationService;
		private readonly IGNPresenter _presenter;
		/// <summary>
		/// Phone charge threshold as a fraction of full charge; a level must be strictly above it,
		/// so 0.20 counts as low and 0.21 counts as OK.
		/// </summary>
		private const double DeviceLowPowerLevel = 0.20;

		/// <summary>
		/// Row backing fields; each stays null until its Set...Item method first runs, and
		/// FullScreenIntentItem stays null below Android 14.
		/// </summary>
		private LiveAssistanceChecklistItemViewModel _cameraItem;
		private LiveAssistanceChecklistItemViewModel _hearingAidsConnectedItem;
		private LiveAssistanceChecklistItemViewModel _hearingAidsPoweredItem;
		private LiveAssistanceChecklistItemViewModel _internetItem;
		private LiveAssistanceChecklistItemViewModel _microphoneItem;
		private LiveAssistanceChecklistItemViewModel _mobileDeviceItem;
		private LiveAssistanceChecklistItemViewModel _callPermissionItem;
		private LiveAssistanceChecklistItemViewModel _fullScreenIntentItem;
		private ButtonViewModel _closeButton;

		public LiveAssistanceChecklistItemViewModel CameraItem
		{
			get => _cameraItem;
			set => SetProperty(ref _cameraItem, value);
		}
		public LiveAssistanceChecklistItemViewModel HearingAidsConnectedItem
		{
			get => _hearingAidsConnectedItem;
			set => SetProperty(ref _hearingAidsConnectedItem, value);
		}
		public LiveAssistanceChecklistItemViewModel HearingAidsPoweredItem
		{
			get => _hearingAidsPoweredItem;
			set => SetProperty(ref _hearingAidsPoweredItem, value);
		}
		public LiveAssistanceChecklistItemViewModel InternetItem
		{
			get => _internetItem;
			set => SetProperty(ref _internetItem, value);
		}
		public LiveAssistanceChecklistItemViewModel MicrophoneItem
		{
			get => _microphoneItem;
			set => SetProperty(ref _microphoneItem, value);
		}
		public LiveAssistanceChecklistItemViewModel MobileDeviceItem
		{
			get => _mobileDeviceItem;
			set => SetProperty(ref _mobileDeviceItem, value);
		}
		public LiveAssistanceChecklistItemViewModel CallPermissionItem
		{
			get => _callPermissionItem;
			set => SetProperty(ref _callPermissionItem, value);
		}
		public LiveAssistanceChecklistItemViewModel FullScreenIntentItem
		{
			get => _fullScreenIntentItem;
			set => SetProperty(ref _fullScreenIntentItem, value);
		}
		public LabelViewModel CheckLabel { get; set; }
		public LabelViewModel BodyTopLabel { get; set; }
		public LabelViewModel BodyBottomLabel { get; set; }
		public LabelViewModel PageHeader { get; set; }

		public HeaderViewModel HeaderViewModel
		{
			get => _header;
			set => SetProperty(ref _header, value);
		}
		/// <summary>
		/// Shared label styles: bold for row titles and plain for row status lines.
		/// </summary>
		private FontStyle _boldedCenter = SharedThemeManager.LightTheme.FontStyles.Button1.Bolded();
		private FontStyle _bodyCentered = SharedThemeManager.LightTheme.FontStyles.Button1;

		/// <summary>
		/// True when fewer than two instruments are paired; recomputed on each attach, but it only
		/// affects row titles when those rows are first created.
		/// </summary>
		private bool IsMonaural { get; set; }
		protected IChargingManager ChargingManager { get; private set; }
		/// <summary>
		/// Polled by WaitUntilThisIsTheCurrentShownViewModel to delay the permission rules until
		/// the presenter actually shows this page.
		/// </summary>
		private bool ThisIsTheCurrentShownViewModel => _presenter.CurrentShownViewModel == this;
		public IMvxCommand DidBecomeActiveCommand { get; set; }
		public IMvxCommand CloseViewCommand { get; private set; }
		public IConnectivity Connectivity => Microsoft.Maui.Networking.Connectivity.Current;
		public IBattery Battery => Microsoft.Maui.Devices.Battery.Default;
		/// <summary>
		/// ChargeLevel is read on every access, so the result always reflects the current level
		/// rather than a cached one.
		/// </summary>
		public bool MobilePowerOK => Battery.ChargeLevel > DeviceLowPowerLevel;
		public bool IsFullScreenIntentCheckRequired => H.Mobile.Platform.IsAndroid_14_OrAbove;
		/// <summary>
		/// Only WiFi and cellular profiles count; a device whose only profile is Ethernet reports
		/// no internet here.
		/// </summary>
		public bool InternetEnabled => Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi) || Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Cellular);
		/// <summary>
		/// These permission properties block the calling thread until the asynchronous check
		/// completes, and they query again on every read.
		/// </summary>
		public PermissionStatus MicrophoneGranted => _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.Microphone).GetAwaiter().GetResult();
		public PermissionStatus CameraGranted => _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.Camera).GetAwaiter().GetResult();
		/// <summary>
		/// Below Android 14 this reports Granted without asking the platform, so the row and its
		/// command treat the permission as satisfied.
		/// </summary>
		public PermissionStatus FullScreenIntentGranted => IsFullScreenIntentCheckRequired ? _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.FullScreenIntentPermission).GetAwaiter().GetResult() : PermissionStatus.Granted;
		/// <summary>
		/// Combines the two phone-call permission variants: both Granted gives Granted, both Denied
		/// gives Denied, and any mix such as Granted plus Denied gives Unknown.
		/// </summary>
		public PermissionStatus CallPermissionGranted
		{
			get
			{
				var sdk30AndBelow = _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.AnswerPhoneCallSdk30AndBelow).GetAwaiter().GetResult();
				var sdk31AndAbove = _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.AnswerPhoneCallSdk31AndAbove).GetAwaiter().GetResult();
				if (sdk30AndBelow == PermissionStatus.Granted && sdk31AndAbove == PermissionStatus.Granted)
				{
					return PermissionStatus.Granted;
				}
				if (sdk30AndBelow == PermissionStatus.Denied && sdk31AndAbove == PermissionStatus.Denied)
				{
					return PermissionStatus.Denied;
				}
				else
				{
					return PermissionStatus.Unknown;
				}
			}
		}
		/// <summary>
		/// Only camera and microphone are considered; the call and full-screen permissions do not
		/// affect this value.
		/// </summary>
		public bool AnyUnknownPermissions => CameraGranted == PermissionStatus.Unknown || MicrophoneGranted == PermissionStatus.Unknown;
		/// <summary>
		/// Each graphic property builds a new icon object on every read, choosing between two icon
		/// names from the live status.
		/// </summary>
		public IconViewModel ConnectedGraphic => new IconViewModel { IconName = _hearingSystem.HearingSystemFullyConnected() ? "tele_hearingaids_connected" : "tele_hearingaids_disconnected", NormalColor = PelnoDor.Empty };
		public IconViewModel HIPoweredGraphic => new IconViewModel { IconName = IsHIBattOK() ? "tele_hearingaids_battery_full" : "tele_hearingaids_battery_low", NormalColor = PelnoDor.Empty };
		public IconViewModel MobilePoweredGraphic => new IconViewModel { IconName = MobilePowerOK ? "tele_mobile_enough_battery" : "tele_mobile_low_battery", NormalColor = PelnoDor.Empty };
		public IconViewModel InternetGraphic => new IconViewModel { IconName = InternetEnabled ? "tele_internet_fast_connection" : "tele_internet_no_connection", NormalColor = PelnoDor.Empty };
		public IconViewModel MicrophoneGraphic => new IconViewModel { IconName = MicrophoneGranted == PermissionStatus.Granted ? "tele_microphone_access" : "tele_microphone_denied", NormalColor = PelnoDor.Empty };
		public IconViewModel CameraGraphic => new IconViewModel { IconName = CameraGranted == PermissionStatus.Granted ? "tele_camera_access" : "tele_camera_denied", NormalColor = PelnoDor.Empty };
		public IconViewModel CallPermissionGraphic => new IconViewModel { IconName = CallPermissionGranted == PermissionStatus.Granted ? "tele_phone_access" : "tele_phone_denied", NormalColor = PelnoDor.Empty };
		public IconViewModel FullScreenIntentGraphic => new IconViewModel { IconName = FullScreenIntentGranted == PermissionStatus.Granted ? "tele_notification_access" : "tele_notification_denied", NormalColor = PelnoDor.Empty };
		public ButtonViewModel CloseButton
		{
			get => _closeButton;
			set => SetProperty(ref _closeButton, value);
		}

		/// <summary>
		/// The order matters: the hearing system must be attached before any connection or battery
		/// check, because those read _hearingSystem. The rows must also be filled before the
		/// dialogs and commands can use them. droidVoipCallingPrepManager and navigationService are
		/// not null-checked.
		/// </summary>
		public LiveAssistanceChecklistViewModel(
			IHearingModel model,
			IChargingManager chargingManager,
			ICrossPlatformPermissions crossPlatformPermissions,
			IVoipPermissionsBadgeManager permissionsBadgeManager,
			IStartupManager startupManager,
			ITracker tracker,
			IPersistenceManager persistenceManager,
			IMvxNavigationService navigationService,
			IGNPresenter presenter,
			IDroidVoipCallingPrepManager droidVoipCallingPrepManager = null)
		{
			_permissionRule = startupManager.GetRule<Rules.LiveAssistancePermissionRule>();
			_liveAssistancePermissionUpdateToSdk31Rule = startupManager.GetRule<Rules.LiveAssistancePermissionUpdateToSdk31Rule>();
			_crossPlatformPermissions = crossPlatformPermissions ?? throw new ArgumentNullException(nameof(crossPlatformPermissions));
			_permissionsBadgeManager = permissionsBadgeManager ?? throw new ArgumentNullException(nameof(permissionsBadgeManager));
			_tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
			_persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
			_navigationService = navigationService;
			_presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
			_droidVoipCallingPrepManager = droidVoipCallingPrepManager;

			ChargingManager = chargingManager;
			// Subscribed before the powered row exists; UpdateChargingStatus dereferences that
			// row, so it depends on SetHIPoweredItem having run.
			ChargingManager.UpdateChargingStatusChanged += UpdateChargingStatus;

			_model = model;
			_model.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
			AttachToHearingSystem(_model.CurrentHearingSystem);
			// Repeats the count already computed inside AttachToHearingSystem, using the model's
			// current system.
			IsMonaural = model.CurrentHearingSystem.GetPairedHearingInstruments().Count < 2;

			Connectivity.ConnectivityChanged += Connectivity_ConnectivityTypeChanged;
			Battery.BatteryInfoChanged += Battery_BatteryChanged;


			// Connection and hearing-aid battery are captured once here, so that the row and the
			// tracking event below report the same values.
			var isConnected = _hearingSystem.HearingSystemFullyConnected();
			var isPowered = IsHIBattOK();

			SetHIConnnectedItem(isConnected);
			SetHIPoweredItem(isPowered);
			SetMobilePoweredItem(MobilePowerOK);
			SetInternetItem(InternetEnabled);
			SetMicrophoneItem(MicrophoneGranted);
			SetCameraItem(CameraGranted);
			SetCallPermissionItem(CallPermissionGranted);
			SetFullScreenIntentItem(FullScreenIntentGranted);
			// The tracking event re-reads the phone battery, internet, microphone and camera
			// statuses rather than reusing the values passed to the rows above.
			_tracker.GetEvent<ILiveAssistanceEvent>().ChecklistOpened(isConnected, isPowered, MobilePowerOK, InternetEnabled, MicrophoneGranted == PermissionStatus.Granted, CameraGranted == PermissionStatus.Granted);

			CheckLabel = new LabelViewModel()
			{
				Text = new StringsIds("LiveAssistanceHeader"),
				FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft
			};
			BodyTopLabel = new LabelViewModel()
			{
				Text = new StringsIds("LiveAssistanceSchedule"),
				FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft
			};
			BodyBottomLabel = new LabelViewModel()
			{
				Text = new StringsIds("LiveAssistanceDispenser"),
				FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft
			};
			PageHeader = new LabelViewModel()
			{
				Text = new StringsIds("MyCyvezoAssistMenuTitleLiveAssistance"),
				FontStyle = SharedThemeManager.LightTheme.FontStyles.HeaderCenter
			};
			HeaderViewModel = HeaderViewModelFactory.CreateHeader(new StringsIds("MyCyvezoAssistMenuTitleLiveAssistance"), ColorStyles.Light).AddCloseButton(this);
			// Re-reads the four permission statuses; nothing else in this class refreshes the
			// permission rows after construction.
			DidBecomeActiveCommand = new MvxCommand(UpdatePermissionItems);
			CloseViewCommand = new MvxCommand(async () => await _navigationService.Close(this));
			// Refreshes the permission badge once on open; UpdatePermissionItems refreshes it
			// again after each permission re-check.
			_permissionsBadgeManager.Update();
			CloseButton = new()
			{
				UITestID = UITestIDs.LiveAssistanceCheckListCloseButton
			};

			// Persists that the user has opened this checklist at least once.
			_persistenceManager.SetUserSetting("settings.voip.HasUserEnteredCheckListView", true);
			_permissionRule.IsShowingLiveAssistanceChecklist = true;

			// Not awaited: the constructor returns at once while this task polls until the page is
			// shown and then runs the rules.
			ForceExecutePermissionRule();
		}

		public override void ViewAppeared()
		{
			base.ViewAppeared();
			// Re-set on every appearance because ViewDisappeared clears it when another page
			// covers this one.
			_permissionRule.IsShowingLiveAssistanceChecklist = true;
		}

		public override void ViewDisappeared()
		{
			base.ViewDisappeared();
			_permissionRule.IsShowingLiveAssistanceChecklist = false;
		}

		public override void ViewDestroy(bool viewFinishing = true)
		{
			// Handlers are removed only when the view is finishing; a destroy that is not
			// finishing keeps every subscription.
			if (viewFinishing)
			{
				Connectivity.ConnectivityChanged -= Connectivity_ConnectivityTypeChanged;
				Battery.BatteryInfoChanged -= Battery_BatteryChanged;
				ChargingManager.UpdateChargingStatusChanged -= UpdateChargingStatus;
				_model.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;
				DetachFromHearingSystem(_hearingSystem);
			}
			base.ViewDestroy(viewFinishing);
		}

		/// <summary>
		/// Creates the row on first call; later calls only update status, icon and status text, so
		/// the title chosen from IsMonaural is fixed at creation.
		/// </summary>
		private void SetHIConnnectedItem(bool hearingSystemOK)
		{
			if (HearingAidsConnectedItem == null)
			{
				HearingAidsConnectedItem = new LiveAssistanceChecklistItemViewModel()
				{
					TopLabel = new LabelViewModel
					{
						Text = new StringsIds(IsMonaural ? "LiveAssistanceCheckboxHiBody" : "LiveAssistanceCheckboxHiBodySingle"),
						FontStyle = _boldedCenter
					}
				};
			}

			// The icon and the label are re-evaluated from the live hearing system and ignore the
			// hearingSystemOK argument, which only sets StatusOK.
			HearingAidsConnectedItem.StatusOK = hearingSystemOK;
			HearingAidsConnectedItem.Icon = ConnectedGraphic;
			HearingAidsConnectedItem.BottomLabel = EvalConnectionLabel();
		}

		/// <summary>
		/// Same lazy-create pattern; this row is marked not clickable, so it has no dialog command.
		/// </summary>
		private void SetHIPoweredItem(bool batteryOK)
		{
			if (HearingAidsPoweredItem == null)
			{
				HearingAidsPoweredItem = new LiveAssistanceChecklistItemViewModel
				{
					TopLabel = new LabelViewModel
					{
						Text = new StringsIds(IsMonaural ? "LiveAssistanceCheckboxHiBody" : "LiveAssistanceCheckboxHiBodySingle"),
						FontStyle = _boldedCenter
					},
					Clickable = false
				};
			}

			HearingAidsPoweredItem.StatusOK = batteryOK;
			HearingAidsPoweredItem.Icon = HIPoweredGraphic;
			// The status text comes from a fresh IsHIBattOK call, independent of the batteryOK
			// argument.
			HearingAidsPoweredItem.BottomLabel = EvalHIBattLevelLabel();
		}

		private void SetMobilePoweredItem(bool batteryOK)
		{
			if (MobileDeviceItem == null)
			{
				MobileDeviceItem = new LiveAssistanceChecklistItemViewModel()
				{
					TopLabel = new LabelViewModel
					{
						Text = new StringsIds("LiveAssistanceCheckboxDeviceBody"),
						FontStyle = _boldedCenter
					},
					Clickable = false
				};
			}

			MobileDeviceItem.StatusOK = batteryOK;
			MobileDeviceItem.Icon = MobilePoweredGraphic;
			// The label reads the battery's current ChargeLevel, which can differ from the event
			// value the caller passed as batteryOK.
			MobileDeviceItem.BottomLabel = EvalMobilePowerLabel(Battery.ChargeLevel);
		}

		private void SetInternetItem(bool internetEnabled)
		{
			if (InternetItem == null)
			{
				InternetItem = new LiveAssistanceChecklistItemViewModel()
				{
					TopLabel = new LabelViewModel
					{
						Text = new StringsIds("LiveAssistanceCheckboxLowNetTitle"),
						FontStyle = _boldedCenter
					},
					Clickable = false
				};
			}

			InternetItem.StatusOK = internetEnabled;
			InternetItem.Icon = InternetGraphic;
			// Unlike the other rows, this label is derived from the argument itself, so the status
			// and the label always agree.
			InternetItem.BottomLabel = EvalInternetLabel(internetEnabled);
		}

		/// <summary>
		/// The microphone, camera and call rows all share LaunchDialog; each row's command is
		/// enabled only while its own permission is not granted.
		/// </summary>
		private void SetMicrophoneItem(PermissionStatus micGranted)
		{
			if (MicrophoneItem == null)
			{
				MicrophoneItem = new LiveAssistanceChecklistItemViewModel()
				{
					TopLabel = new LabelViewModel
					{
						Text = new StringsIds("LiveAssistanceCheckboxMicTitle"),
						FontStyle = _boldedCenter
					},
					Clickable = true,
					DialogLaunchCommand = new MvxCommand(LaunchDialog, CanLaunchMic)
				};
			}
			MicrophoneItem.StatusOK = micGranted == PermissionStatus.Granted;
			MicrophoneItem.Icon = MicrophoneGraphic;
			// Granted, Denied and any other status each map to their own text through
			// PermissionsGrantedLabel.
			MicrophoneItem.BottomLabel = PermissionsGrantedLabel(micGranted);
		}

		private void SetFullScreenIntentItem(PermissionStatus permissionStatus)
		{
			// Below Android 14 the row is never created, so views must tolerate a null
			// FullScreenIntentItem.
			if (!IsFullScreenIntentCheckRequired) return;

			if (FullScreenIntentItem == null)
			{
				FullScreenIntentItem = new LiveAssistanceChecklistItemViewModel()
				{
					TopLabel = new LabelViewModel
					{
						Text = new StringsIds("LiveAssistanceCheckboxNotifTitle"),
						FontStyle = _boldedCenter
					},
					Clickable = true,
					DialogLaunchCommand = new MvxCommand(LaunchFullScreenIntentDialog, () => FullScreenIntentGranted != PermissionStatus.Granted)
				};
			}
			FullScreenIntentItem.StatusOK = permissionStatus == PermissionStatus.Granted;
			FullScreenIntentItem.Icon = FullScreenIntentGraphic;
			FullScreenIntentItem.BottomLabel = PermissionsGrantedLabel(permissionStatus);
		}

		private void SetCameraItem(PermissionStatus camGranted)
		{
			if (CameraItem == null)
			{
				CameraItem = new LiveAssistanceChecklistItemViewModel()
				{
					TopLabel = new LabelViewModel
					{
						Text = new StringsIds("LiveAssistanceCheckboxCamTitle"),
						FontStyle = _boldedCenter
					},
					Clickable = true,
					DialogLaunchCommand = new MvxCommand(LaunchDialog, CanLaunchCam)
				};
			}
			CameraItem.StatusOK = camGranted == PermissionStatus.Granted;
			CameraItem.Icon = CameraGraphic;
			CameraItem.BottomLabel = PermissionsGrantedLabel(camGranted);
		}

		private void SetCallPermissionItem(PermissionStatus callPermissionGranted)
		{
			if (CallPermissionItem == null)
			{
				CallPermissionItem = new LiveAssistanceChecklistItemViewModel()
				{
					TopLabel = new LabelViewModel
					{
						Text = new StringsIds("ProgramNamePhone"),
						FontStyle = _boldedCenter
					},
					Clickable = true,
					DialogLaunchCommand = new MvxCommand(LaunchDialog, CanLaunchCallPermission)
				};
			}
			CallPermissionItem.StatusOK = callPermissionGranted == PermissionStatus.Granted;
			CallPermissionItem.Icon = CallPermissionGraphic;
			CallPermissionItem.BottomLabel = PermissionsGrantedLabel(callPermissionGranted);
		}

		/// <summary>
		/// Run through DidBecomeActiveCommand; each setter re-queries its permission synchronously
		/// before the badge is updated.
		/// </summary>
		private void UpdatePermissionItems()
		{
			SetMicrophoneItem(MicrophoneGranted);
			SetCameraItem(CameraGranted);
			SetCallPermissionItem(CallPermissionGranted);
			SetFullScreenIntentItem(FullScreenIntentGranted);

			_permissionsBadgeManager.Update();
		}

		/// <summary>
		/// async void, so exceptions from the rule are not returned to the caller and navigation
		/// does not wait for the rule.
		/// </summary>
		protected override async void InitFromBundle(IMvxBundle parameters)
		{
			base.InitFromBundle(parameters);
			// the dialog box presented only works in the mainpage (OpenTok_LiveAssistanceCheckList)
			// this is one of the reason we have to force the dialog box ourselves instead of relying on the rules.
			if (H.Mobile.Platform.IsIOS)
			{
				if (await _permissionRule.IsMatchAsync())
				{
					await _permissionRule.ExecuteAsync();
				}
			}
		}

		/// <summary>
		/// The charging and hearing-system handlers are removed when the finalizer runs. The
		/// connectivity and battery subscriptions are not removed here.
		/// </summary>
		~LiveAssistanceChecklistViewModel()
		{
			ChargingManager.UpdateChargingStatusChanged -= UpdateChargingStatus;
			DetachFromHearingSystem(_hearingSystem);
		}

		/// <summary>
		/// Command guards: a row's dialog can be launched only while its permission is anything
		/// other than Granted, including Unknown.
		/// </summary>
		private bool CanLaunchCam() => !(CameraGranted == PermissionStatus.Granted);
		private bool CanLaunchMic() => !(MicrophoneGranted == PermissionStatus.Granted);
		private bool CanLaunchCallPermission() => !(CallPermissionGranted == PermissionStatus.Granted);

		/// <summary>
		/// Chooses between the platform permission flow and a dialog pointing to app settings. On
		/// iOS the settings dialog is used only when camera and microphone are both decided and at
		/// least one is denied. On other platforms the persisted NativePermissionDialogAllowed flag
		/// decides, and it defaults to false when it is missing.
		/// </summary>
		private async void LaunchDialog()
		{
			if (H.Mobile.Platform.IsIOS)
			{
				// The call permission is not part of this test, so on iOS a denied call permission
				// alone still runs the permission rule.
				if (!AnyUnknownPermissions && (MicrophoneGranted == PermissionStatus.Denied || CameraGranted == PermissionStatus.Denied))
				{
					ShowSettingsDeepLinkDialog();
				}
				else
				{
					await _permissionRule.ExecuteAsync();
				}
			}
			else if (!_persistenceManager.GetUserSettingAsBool("settings.onboarding.NativePermissionDialogAllowed", false))
			{
				await _permissionRule.ExecuteAsync();
			}
			else
			{
				ShowSettingsDeepLinkDialog();
			}
		}

		/// <summary>
		/// Does nothing below Android 14, which matches the row never being created there.
		/// </summary>
		private async void LaunchFullScreenIntentDialog()
		{
			if (!IsFullScreenIntentCheckRequired) return;

			await _crossPlatformPermissions.RequestPermissionAsync(GandalfPermissionEnums.FullScreenIntentPermission);
		}

		/// <summary>
		/// Runs once per construction and only after the page is shown. On iOS it executes the
		/// permission rule only when camera or microphone is still Unknown. On other platforms the
		/// update rule is checked and executed before the permission rule, so its changes are in
		/// place when the permission rule is matched.
		/// </summary>
		private async Task ForceExecutePermissionRule()
		{
			await WaitUntilThisIsTheCurrentShownViewModel();
			// the rules only work in the mainpage (OpenTok_LiveAssistanceCheckList)
			// this is one of the reason we have to force the rule ourselves.
			if (H.Mobile.Platform.IsIOS)
			{
				if (AnyUnknownPermissions)
				{
					await _permissionRule.ExecuteAsync();
				}
			}
			else
			{
				if (await _liveAssistancePermissionUpdateToSdk31Rule.IsMatchAsync())
				{
					await _liveAssistancePermissionUpdateToSdk31Rule.ExecuteAsync();
				}

				if (await _permissionRule.IsMatchAsync())
				{
					await _permissionRule.ExecuteAsync();
				}
			}
		}

		/// <summary>
		/// Calling this method will not navigate away from the Question Dialog if the user cancels
		/// </summary>
		private void ShowSettingsDeepLinkDialog(bool isAnswerPhoneCallString = false)
		{
			// Records the current microphone and camera grant state before opening the app's
			// settings page.
			var gotoSettingsAction = new MvxCommand(() =>
			{
				_tracker.GetEvent<ILiveAssistanceEvent>().NativeSettingsOpened(MicrophoneGranted == PermissionStatus.Granted, CameraGranted == PermissionStatus.Granted);
				HandleGotoSettingsAction();
			});

			// Cancel performs no action and only closes the dialog.
			var cancelSettingsAction = new MvxCommand(() => { });

			var buttons = new[] {
				DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("LiveAssistanceNotificationGoToSettingsButton"), gotoSettingsAction),
				DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("FavoriteDetailsButtonCancel"), cancelSettingsAction)
			};

			// Makes the first button (go to settings) bold; the cancel button keeps its default
			// style.
			var button1Style = SharedThemeManager.LightTheme.FontStyles.Button2;
			button1Style.Weight = "Bold";
			buttons[0].Label.FontStyle = button1Style;


			// The default body joins two strings with two line breaks, leaving a blank line
			// between them.
			StringsIds body = isAnswerPhoneCallString
				? new StringsIds("LiveAssistanceNotificationBodyPhoneCalls")
				: new StringsIds("LiveAssistanceNotificationBody") + Environment.NewLine + Environment.NewLine + new StringsIds("LiveAssistancePermissionsTitle");

			DialogViewModel.ShowDialog(new StringsIds("LiveAssistanceNotificationTitle"),
				body,
				buttons, //Buttons
				float.NaN, //WidthPct
				DialogPlacement.NotSet,
				checkboxText: null,
				isChecked: false,
				completionHandler: null,
				androidDismiss: true,
				GNOrientation.Vertical,
				UITestIDs.DialogBoxAreYouSure);
		}

		void HandleGotoSettingsAction()
		{
			_crossPlatformPermissions.OpenAppSettings();
		}

		/// <summary>
		/// Only raises change notifications on the existing row; StatusOK, Icon and BottomLabel are
		/// not recomputed here.
		/// </summary>
		private void UpdateChargingStatus(object sender, EventArgs e)
		{
			HearingAidsPoweredItem.RaiseAllPropertiesChanged();
		}

		/// <summary>
		/// Moves all instrument handlers to the new system; the rows are not refreshed until one of
		/// the new system's events fires.
		/// </summary>
		private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
		{
			DetachFromHearingSystem(oldHearingSystem);
			AttachToHearingSystem(newHearingSystem);
		}

		/// <summary>
		/// Subscribes to both sides whatever the configuration; DetachFromHearingSystem must
		/// receive the same object for the handlers to be removed.
		/// </summary>
		private void AttachToHearingSystem(IHearingSystem newHearingSystem)
		{
			_hearingSystem = newHearingSystem;
			_hearingSystem.Left.PropertyChanged += OnHiPropertyChanged;
			_hearingSystem.Right.PropertyChanged += OnHiPropertyChanged;
			_hearingSystem.HearingSystemConfigurationChanged += OnHearingSystemConfigurationChanged;
			IsMonaural = _hearingSystem.GetPairedHearingInstruments().Count < 2;
		}

		private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
		{
			oldHearingSystem.Left.PropertyChanged -= OnHiPropertyChanged;
			oldHearingSystem.Right.PropertyChanged -= OnHiPropertyChanged;
			oldHearingSystem.HearingSystemConfigurationChanged -= OnHearingSystemConfigurationChanged;
		}

		/// <summary>
		/// Both sides share this handler, and nameof yields only the bare property name, so a State
		/// or BatteryLevel change on either side matches.
		/// </summary>
		private void OnHiPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(_hearingSystem.Left.State))
			{
				// A State change can alter both connection and battery status, since IsHIBattOK
				// treats a system that is not fully connected as OK.
				SetHIConnnectedItem(_hearingSystem.HearingSystemFullyConnected());
				SetHIPoweredItem(IsHIBattOK());
			}

			if (e.PropertyName == nameof(_hearingSystem.Left.BatteryLevel))
			{
				SetHIPoweredItem(IsHIBattOK());
			}
		}

		private void OnHearingSystemConfigurationChanged(HearingSystemConfiguration hearingSystemConfiguration)
		{
			// Refreshes only when the system is fully connected, so this handler can only move the
			// row to connected and never back to disconnected.
			if (_hearingSystem.HearingSystemFullyConnected())
			{
				SetHIConnnectedItem(_hearingSystem.HearingSystemFullyConnected());
			}
		}

		/// <summary>
		/// Returns true when the hearing system is not fully connected. Otherwise the active
		/// configuration must match the levels: Left needs the left level above 1, Right needs the
		/// right level, and Stereo needs both. For example, Stereo with left 3 and right 1 gives
		/// false. Any other configuration also gives false.
		/// </summary>
		private bool IsHIBattOK()
		{
			// Start by saying everything is good.
			bool isHIBattOK = true;

			// If we don't have the HI's, everything is good.
			if (!(_hearingSystem.HearingSystemFullyConnected()))
				return isHIBattOK;

			// Hearing instrument configuration 
			var hiConfig = _hearingSystem.Configuration;

			// HI Charging Info
			var leftIsCharging = (int)ChargingManager.LeftBatteryLevel > 1;
			// The levels come from ChargingManager, not from the instruments' own BatteryLevel
			// properties.
			var rightIsCharging = (int)ChargingManager.RightBatteryLevel > 1;

			isHIBattOK = ((hiConfig == HearingSystemConfiguration.Left) && leftIsCharging)
				|| ((hiConfig == HearingSystemConfiguration.Right) && rightIsCharging)
				|| ((hiConfig == HearingSystemConfiguration.Stereo) && (leftIsCharging && rightIsCharging));

			return isHIBattOK;
		}

		/// <summary>
		/// Runs IsHIBattOK again, so the label follows the live state and not the value the caller
		/// passed.
		/// </summary>
		private LabelViewModel EvalHIBattLevelLabel()
		{
			if (IsHIBattOK())
			{
				return new LabelViewModel
				{
					Text = new StringsIds("LiveAssistanceCheckboxPowerTitle"),
					FontStyle = _bodyCentered
				};
			}
			else
			{
				return new LabelViewModel
				{
					Text = new StringsIds("LiveAssistanceCheckboxLowPowerTitle"),
					FontStyle = _bodyCentered
				};
			}
		}

		private LabelViewModel EvalConnectionLabel()
		{
			if (_hearingSystem.HearingSystemFullyConnected())
			{
				return new LabelViewModel
				{
					Text = new StringsIds("LiveAssistanceCheckboxConnectTitle"),
					FontStyle = _bodyCentered
				};
			}
			else
			{
				return new LabelViewModel
				{
					Text = new StringsIds("LiveAssistanceCheckboxNoConnectTitle"),
					FontStyle = _bodyCentered
				};
			}
		}

		private LabelViewModel EvalInternetLabel(bool connected)
		{
			// The connected case reuses the same text that the hearing-aid connection row shows
			// when connected.
			return connected ? new LabelViewModel() { Text = new StringsIds("LiveAssistanceCheckboxConnectTitle"), FontStyle = _bodyCentered } :
				new LabelViewModel() { Text = new StringsIds("LiveAssistanceCheckboxNoConBody"), FontStyle = _bodyCentered };
		}

		private LabelViewModel EvalMobilePowerLabel(double percent)
		{
			// Uses the same strict threshold as MobilePowerOK, so exactly 0.20 selects the
			// low-power text.
			if (percent > DeviceLowPowerLevel)
			{
				return new LabelViewModel
				{
					Text = new StringsIds("LiveAssistanceCheckboxPowerTitle"),
					FontStyle = _bodyCentered
				};
			}
			else
			{
				return new LabelViewModel
				{
					Text = new StringsIds("LiveAssistanceCheckboxLowPowerTitle"),
					FontStyle = _bodyCentered
				};
			}
		}

		private LabelViewModel PermissionsGrantedLabel(PermissionStatus status)
		{
			switch (status)
			{
				case PermissionStatus.Granted:
					{
						return new LabelViewModel { Text = new StringsIds("LiveAssistanceCheckboxPermYesBody"), FontStyle = _bodyCentered };
					}
				case PermissionStatus.Denied:
					{
						return new LabelViewModel { Text = new StringsIds("LiveAssistanceCheckboxPermNotBody"), FontStyle = _bodyCentered };
					}
				case PermissionStatus.Unknown:
					{
						return new LabelViewModel { Text = new StringsIds("LiveAssistanceCheckboxPermWhatBody"), FontStyle = _bodyCentered };
					}
				// Any status other than Granted or Denied shows the same text as Unknown.
				default:
					{
						return new LabelViewModel { Text = new StringsIds("LiveAssistanceCheckboxPermWhatBody"), FontStyle = _bodyCentered };
					}
			}
		}

		/// <summary>
		/// Handler for when our internet connection changes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="connectivityChangedEventArgs"></param>
		private void Connectivity_ConnectivityTypeChanged(object sender, ConnectivityChangedEventArgs connectivityChangedEventArgs)
		{
			// Re-reads the profiles from Connectivity.Current instead of using the event
			// arguments.
			var hasInternet = InternetEnabled;
			SetInternetItem(hasInternet);
		}

		/// <summary>
		/// Battery changed event handler.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="batteryInfoChangedEventArgs"></param>
		private void Battery_BatteryChanged(object sender, BatteryInfoChangedEventArgs batteryInfoChangedEventArgs)
		{
			// The status uses the event's charge level, while the icon and the label inside
			// SetMobilePoweredItem read Battery again.
			SetMobilePoweredItem(batteryInfoChangedEventArgs.ChargeLevel > DeviceLowPowerLevel);
		}

		/// <summary>
		/// Polls every 100 ms with no timeout or cancellation, so it keeps waiting until the
		/// presenter reports this instance as the shown view model.
		/// </summary>
		private async Task WaitUntilThisIsTheCurrentShownViewModel()
		{
			Logger.Trace("WaitUntilThisIsTheCurrentShownViewModel - start");
			while (!ThisIsTheCurrentShownViewModel)
			{
				await Task.Delay(100);
			}
			Logger.Trace("WaitUntilThisIsTheCurrentShownViewModel - end");
		}
	}
}
