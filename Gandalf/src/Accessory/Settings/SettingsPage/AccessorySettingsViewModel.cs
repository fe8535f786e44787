/*
 * Builds and maintains the accessory settings list. Initialize sets the title from the device
 * name, then SetupItems reads the auto-stream state, where it applies, before materializing
 * CreateItems into Items. Prepare subscribes to device renames, instrument property changes and
 * firmware-update success; UnsubscribeFromEvents removes the same handlers. A State change on
 * either instrument rebuilds the whole list. A firmware success patches the firmware rows in
 * place, and while the view is visible, Auracast password messages update the password row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Accessory.Dialogs;
using Gandalf.Accessory.FirmwareUpdate.Helpers;
using Gandalf.Accessory.FirmwareUpdate.Interfaces;
using Gandalf.Accessory.Settings.FlowPages;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Accessory.Settings.Page.ListItems;
using Gandalf.Accessory.Settings.Page.SettingTypes;
using Gandalf.Accessory.Settings.SettingsPage.SettingTypes;
using Gandalf.Classes;
using Gandalf.Cross.Events;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.ViewModels.SettingsItem;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Accessories;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using CyveZo.App.Tracking;

namespace Gandalf.Accessory.Settings.SettingsPage;

public class AccessorySettingsViewModel(IMvxNavigationService navigationService, IAccessoryManager accessoryManager, IAccessoryFirmwareUpdateManager firmwareUpdateFlowManager, IHearingModel hearingModel, IAccessorySettingsManager flowManager, ITracker tracker, IOpenUrlService urlService, IMvxMessenger messenger)
	: BaseAccessorySettingsViewModel(accessoryManager, flowManager, navigationService, urlService)
{
	private readonly IAccessoryFirmwareUpdateManager _firmwareUpdateFlowManager = firmwareUpdateFlowManager ?? throw new ArgumentNullException(nameof(firmwareUpdateFlowManager));
	private readonly IHearingModel _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
	private readonly ITracker _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
	private readonly IMvxMessenger _messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));

	static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AccessorySettingsViewModel>();
	/// <summary>
	/// Replaced wholesale by SetupItems, and edited in place by FirmwareUpdateSucceeded and the
	/// password message callback.
	/// </summary>
	private MvxObservableCollection<MvxViewModel> _items;
	public MvxObservableCollection<MvxViewModel> Items
	{
		get => _items;
		set => SetProperty(ref _items, value);
	}

	/// <summary>
	/// Held only between ViewAppearing and ViewDisappeared.
	/// </summary>
	private MvxSubscriptionToken _auracastPasswordRequestSubscription;
	/// <summary>
	/// Cached result of GetIsAutoStreamEnabled, used as the initial switch value in CreateItems. It
	/// is refreshed only when automatic streaming applies to the parameter.
	/// </summary>
	private bool _isAutoStreamEnabled;

	public override async Task Initialize()
	{
		await base.Initialize();

		// The title comes from the parameter's device name; AccessoryManager_DeviceRenamed keeps
		// it current later.
		NavigationBarTitleLabel.Text =  new StringsIds(null, Parameter.Device.Name);
		PrimaryActionVisible = false;
		await SetupItems();
	}



	/// <summary>
	/// Subscribes to the Right and Left instruments of the current hearing system.
	/// UnsubscribeFromEvents detaches from the instruments it finds at that later time.
	/// </summary>
	public override void Prepare(AccessorySettingsFlowParameter parameter)
	{
		base.Prepare(parameter);

		_accessoryManager.DeviceRenamed += AccessoryManager_DeviceRenamed;

		_hearingModel.CurrentHearingSystem.Right.PropertyChanged += HearingInstrumentPropertyChanged;
		_hearingModel.CurrentHearingSystem.Left.PropertyChanged += HearingInstrumentPropertyChanged;

		_firmwareUpdateFlowManager.FlowNavigationEvents.FirmwareUpdateSucceeded += FirmwareUpdateSucceeded;
	}

	/// <summary>
	/// A rename updates both the title and the device stored in the parameter.
	/// </summary>
	private void AccessoryManager_DeviceRenamed(object sender, IAccessoryDevice device)
	{
		NavigationBarTitleLabel.Text = new StringsIds(null, device.Name);
		Parameter.SetDeviceUpdated(device);
	}

	/// <summary>
	/// Only State changes rebuild the list; other property changes are ignored. Example: when one
	/// instrument drops offline, the rebuild can swap the auto-stream switch for the unavailable
	/// row.
	/// </summary>
	private void HearingInstrumentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (sender is IHearingInstrument hi)
		{
			if (e.PropertyName == nameof(hi.State))
			{
				SetupItems();
			}
		}
	}



	/// <summary>
	/// The auto-stream read must finish before CreateItems runs, because CreateItems reads
	/// _isAutoStreamEnabled. A new collection is assigned instead of editing items in place.
	/// </summary>
	private async Task SetupItems()
	{
		if (Parameter.IsAutomaticStreamingEnabled)
			_isAutoStreamEnabled = await GetIsAutoStreamEnabled();

		Items = new(CreateItems(Parameter.Settings));
	}

	protected override void UnsubscribeFromEvents()
	{
		base.UnsubscribeFromEvents();

		_accessoryManager.DeviceRenamed -= AccessoryManager_DeviceRenamed;

		_hearingModel.CurrentHearingSystem.Right.PropertyChanged -= HearingInstrumentPropertyChanged;
		_hearingModel.CurrentHearingSystem.Left.PropertyChanged -= HearingInstrumentPropertyChanged;

		_firmwareUpdateFlowManager.FlowNavigationEvents.FirmwareUpdateSucceeded -= FirmwareUpdateSucceeded;
	}



	public override void ViewAppearing()
	{
		base.ViewAppearing();

		// Disposing first keeps repeated appearances from stacking subscriptions. The strong
		// reference keeps the callback alive until ViewDisappeared disposes it.
		_auracastPasswordRequestSubscription?.Dispose();
		_auracastPasswordRequestSubscription = _messenger.SubscribeOnMainThread<AuracastPasswordUpdatedMessage>(message =>
		{
			// Only the first password row is updated. If the list has none, the message is
			// ignored.
			var item = Items.FirstOrDefault(x => x is AuracastPasswordSettingsItemViewModel) as AuracastPasswordSettingsItemViewModel;
			if (item != null)
			{
				item.Password = message.NewPassword;
			}
		}, MvxReference.Strong);
	}

	public override void ViewDisappeared()
	{
		base.ViewDisappeared();

		_auracastPasswordRequestSubscription?.Dispose();
		_auracastPasswordRequestSubscription = null;
	}

	private async Task DoFirmwareUpdateCommand()
	{
		await _firmwareUpdateFlowManager.Start(Parameter.Device);
	}

	/// <summary>
	/// Refreshes the device data first, then removes the update row only if the device now reports
	/// the app package version. Example: device 1.2 updated to package 1.3 gives equal versions, so
	/// the row goes; if they still differ, it stays. The version row is removed and re-added, so it
	/// ends up last.
	/// </summary>
	private void FirmwareUpdateSucceeded(object sender, EventArgs e)
	{
		UpdateSettings();

		if (Parameter.DeviceFirmwareVersion == Parameter.AppPackageFirmwareVersion)
		{
			Items.Remove(Items.FirstOrDefault(x => x is AccessoryFirmwareUpdateItemViewModel));
		}

		Items.Remove(Items.FirstOrDefault(x => x is AccessoryFirmwareVersionItemViewModel));

		Items.Add(new AccessoryFirmwareVersionItemViewModel(Parameter));

	}

	/// <summary>
	/// Fetches the device again by UUID and stores both the device and its advertised firmware
	/// version. FirmwareUpdateSucceeded relies on this before its comparison.
	/// </summary>
	private void UpdateSettings()
	{
		var deviceUpdated = _accessoryManager.GetDevice(Parameter.Device.UUID);
		Parameter.SetDeviceUpdated(deviceUpdated);
		Parameter.SetDeviceFirmwareVersion(deviceUpdated.AdvertisementPackage.AccessoryFirmwareVersion);
	}

	/// <summary>
	/// Lazily yields rows in a fixed order: firmware update, auto-stream, stereo, encryption and
	/// password, sound delay, then firmware version. A null setting omits its row. Stereo and sound
	/// delay are skipped for Remote accessories. The firmware update and encryption rows are
	/// skipped in demo mode.
	/// </summary>
	IEnumerable<MvxViewModel> CreateItems(CyveZo.App.Accessory.DataModels.AccessorySettings settings)
	{
		if (!DemoModeHelper.IsInDemoMode && FirmwareHelper.GetFirmwareUpdate(Parameter.Device) is not null)
		{
			yield return new AccessoryFirmwareUpdateItemViewModel(Parameter, DoFirmwareUpdateCommand);
		}

		
		// One spinner message is shared by every spinner row below.
		StringsIds spinnerMessage = new StringsIds("SpinnerWaitingACC");

		if (Parameter.IsAutomaticStreamingEnabled)
		{
			// A fully connected system gets a working switch seeded from the cached value.
			// Otherwise an informational row stands in.
			if (_hearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
			{
				var streamAutomaticallyEnabled = new SettingTypes.StreamAutomaticallyEnabled(Parameter.Device, _isAutoStreamEnabled, _hearingModel);
				yield return new SimpleSettingsItemViewModel(streamAutomaticallyEnabled);
			}
			else
			{
				var disabledAutoStream = new SettingTypes.DisabledAutoStream();
				yield return new SimpleSettingsItemViewModel(disabledAutoStream);
			}
		}
		if (settings.StereoEnabled != null && Parameter.Device.AccessoryType != AccessoryType.Remote)
		{
			var stereoEnabled = new Page.SettingTypes.StereoEnabled(Parameter.Device, settings.StereoEnabled.Value, _tracker);
			yield return SpinnerSettingsItemViewModel.CreateWithDialog<AccessorySettingsErrorDialogViewModel>(NavigationService, stereoEnabled, spinnerMessage);
		}

		if (!DemoModeHelper.IsInDemoMode)
		{
			if (settings.EncryptionEnabled is not null)
			{
				// The switch shows the inverse of encryption. Example: EncryptionEnabled true
				// gives a switch value of false, and EncryptionEnabled.WriteSwitchValue negates it
				// back.
				var encryptionEnabled = new SettingTypes.EncryptionEnabled(Parameter.Device, !settings.EncryptionEnabled.Value, _tracker);
				var encryptionSettingsItemViewmodel = SpinnerSettingsItemViewModel.CreateWithDialog<AccessorySettingsErrorDialogViewModel>(NavigationService, encryptionEnabled, spinnerMessage);
				yield return encryptionSettingsItemViewmodel;
				var passwordSettingsItemViewModel = new AuracastPasswordSettingsItemViewModel(FlowManager, Parameter);
				// Editing the password is allowed only while the switch is off, which means
				// encryption is on.
				passwordSettingsItemViewModel.IsEditEnabled = !encryptionSettingsItemViewmodel.Switch.SelectedValue;
				passwordSettingsItemViewModel.Password = settings.BroadcastCode;
				// Recomputes on any property change of the switch, so the password row follows the
				// toggle.
				encryptionSettingsItemViewmodel.Switch.PropertyChanged += (e, a) =>
				{
					passwordSettingsItemViewModel.IsEditEnabled = !encryptionSettingsItemViewmodel.Switch.SelectedValue;
				};
				yield return passwordSettingsItemViewModel;
			}
		}


		if (settings.SoundDelay != null && Parameter.Device.AccessoryType != AccessoryType.Remote)
		{
			var soundDelay = new Page.SettingTypes.SoundDelay(Parameter.Device, settings.SoundDelay.Value, _tracker);
			yield return SpinnerSettingsItemViewModel.CreateWithDialog<AccessorySettingsErrorDialogViewModel>(NavigationService, soundDelay, spinnerMessage);
		}

		// Always yielded, so the version row is present and last.
		yield return new AccessoryFirmwareVersionItemViewModel(Parameter);
	}

	/// <summary>
	/// Finds, on each online instrument, the stream source bonded to this accessory's serial and
	/// reads the flag for its program slot. It stops at the first false. The result is true only if
	/// at least one instrument matched and every one read was true. Example: left true and right
	/// false gives false; left true with no match on the right gives true.
	/// </summary>
	private async Task<bool> GetIsAutoStreamEnabled()
	{
		var enabled = false;
		foreach (var instrument in _hearingModel.CurrentHearingSystem.Instruments.Where(hi => hi.State == HearingInstrumentState.Online))
		{
			// Compares the serials element by element, not by reference.
			var streamSource = instrument.StreamSources.FirstOrDefault(ss => ss.BondedSerialNumber.SequenceEqual(Parameter.Device.AdvertisementPackage.Serialnumber));
			if (streamSource != null)
			{
				enabled = await instrument.GetAutoStreamEnabled(streamSource.ProgramSlot);
				if (!enabled)
					break;
			}
		}

		return enabled;
	}
}
