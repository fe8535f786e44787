/*
 * Decides which page of the accessory settings flow to show, and moves the flow on as flow events
 * arrive. StartAsync stores the accessory parameter and runs StartNavigation, which picks a page
 * from demo mode, Bluetooth state and platform. The permission-granted, Bluetooth-enabled and
 * try-again events all rerun that same choice. The found, not-found and pairing events go straight
 * to their own pages. AccessoryDevice is the shared state: NavigateAsync puts it into every page's
 * navigation parameters, so it must be set before any navigation.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Permissions.ViewModels;
using Gandalf.Accessory.Settings.Bluetooth;
using Gandalf.Accessory.Settings.FlowPages;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Accessory.Settings.SettingsPage;
using Gandalf.Classes;
using Gandalf.Managers.FlowNavigationManager;
using Microsoft.Maui.Devices;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using MvvmCross.Navigation;

namespace Gandalf.Accessory.Settings.Managers;

public class AccessorySettingsFlowNavigationManager: BaseFlowNavigationManager<AccessorySettingsFlowParameter>
{
	readonly IMvxNavigationService _navigationService;
	readonly IBLEManager _bleManager;
	readonly IHearingModel _hearingModel;
	/// <summary>
	/// Source of the flow events. The handlers are attached in AttachFlowNavigationEvents and
	/// removed in DetachFlowNavigationEvents.
	/// </summary>
	protected IAccessorySettingsFlowNavigationEvents _flowNavigationEvents;

	public bool FailedToConfirm { get; private set; }

	/// <summary>
	/// Set by StartAsync and replaced by the AccessoryFound handler. NavigateAsync reads it at call
	/// time, so each page gets whatever value it holds at that moment.
	/// </summary>
	public AccessorySettingsFlowParameter AccessoryDevice { get; set; }

	/// <summary>
	/// Each dependency is null-checked and throws ArgumentNullException. The navigation service and
	/// presenter are also handed to the base flow manager.
	/// </summary>
	public AccessorySettingsFlowNavigationManager(IBLEManager bleManager, IMvxNavigationService navigationService, IGNPresenter presenter, IAccessorySettingsFlowNavigationEvents flowNavigationEvents, IHearingModel hearingModel)
		: base(navigationService, presenter)
	{
		_bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
		_navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
		_flowNavigationEvents = flowNavigationEvents ?? throw new ArgumentNullException(nameof(flowNavigationEvents));
		_hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
	}

	/// <summary>
	/// Subscribes the six flow handlers. DetachFlowNavigationEvents removes the same six; a handler
	/// left attached would keep being invoked and would trigger navigation.
	/// </summary>
	protected override void AttachFlowNavigationEvents()
	{
		_flowNavigationEvents.PermissionGranted += FlowNavigationEvents_PermissionGranted;
		_flowNavigationEvents.BluetoothEnabled += FlowNavigationEvents_BluetoothEnabled;
		_flowNavigationEvents.AccessoryFound += FlowNavigationEvents_AccessoryFound;
		_flowNavigationEvents.AccessoryNotFound += FlowNavigationEvents_AccessoryNotFound;
		_flowNavigationEvents.AccessoryNotMagicPaired += FlowNavigationEvents_AccessoryNotMagicPaired;
		_flowNavigationEvents.UserPressedTryAgainNotFoundDevice += FlowNavigationEvents_UserPressedTryAgainNotFoundDevice;
	}

	protected override void DetachFlowNavigationEvents()
	{
		_flowNavigationEvents.PermissionGranted -= FlowNavigationEvents_PermissionGranted;
		_flowNavigationEvents.BluetoothEnabled -= FlowNavigationEvents_BluetoothEnabled;
		_flowNavigationEvents.AccessoryFound -= FlowNavigationEvents_AccessoryFound;
		_flowNavigationEvents.AccessoryNotFound -= FlowNavigationEvents_AccessoryNotFound;
		_flowNavigationEvents.AccessoryNotMagicPaired -= FlowNavigationEvents_AccessoryNotMagicPaired;
		_flowNavigationEvents.UserPressedTryAgainNotFoundDevice -= FlowNavigationEvents_UserPressedTryAgainNotFoundDevice;
	}

	public override void Initialize()
	{
		base.Initialize();
	}

	/// <summary>
	/// Wraps the view model type, the back-button flag and the current AccessoryDevice into flow
	/// navigation parameters. isModal is passed to the base NavigateAsync separately.
	/// </summary>
	protected async Task NavigateAsync(Type viewModelType, bool backButtonIsEnabled = false, bool isModal = false)
	{
		await NavigateAsync(new FlowNavigationParameters<AccessorySettingsFlowParameter>(viewModelType, backButtonIsEnabled, AccessoryDevice), isModal);
	}

	/// <summary>
	/// The parameter must be stored before StartNavigation, because the first page receives
	/// AccessoryDevice through NavigateAsync.
	/// </summary>
	public async Task StartAsync(AccessorySettingsFlowParameter accessoryDevice)
	{
		AccessoryDevice = accessoryDevice;
		await StartNavigation();
	}

	/// <summary>
	/// Chooses the first page, always with the back button disabled. Demo mode wins over any
	/// Bluetooth state and goes to the loading page. Unknown or Unsupported state goes to a
	/// permission page, PoweredOff goes to an enable-Bluetooth page, and any other state goes to
	/// loading. Example: an Android device with state PoweredOff gets
	/// AccesorrySettingsEnableBluetoothAndroidViewModel.
	/// </summary>
	private Task StartNavigation()
	{
		if(DemoModeHelper.IsInDemoMode)
			return NavigateAsync(typeof(AccessorySettingsLoadingViewModel), backButtonIsEnabled: false);

		if(_bleManager.State == BLEState.Unknown || _bleManager.State == BLEState.Unsupported)
		{
			// iOS uses the generic base page closed over AccessorySettingsFlowParameter. Every
			// other platform falls through to the Android page.
			if(DeviceInfo.Platform == DevicePlatform.iOS)
			{
				return NavigateAsync(typeof(BaseAccessoryBluetoothPermissioniOSViewModel<AccessorySettingsFlowParameter>), backButtonIsEnabled: false);
			}
			return NavigateAsync(typeof(AccesorrySettingsBluetoothPermissionAndroidViewModel), backButtonIsEnabled: false);
		}
		if(_bleManager.State == BLEState.PoweredOff)
		{
			if(DeviceInfo.Platform == DevicePlatform.iOS)
			{
				return NavigateAsync(typeof(BaseAccesorryEnableBluetoothIosViewModel<AccessorySettingsFlowParameter>), backButtonIsEnabled: false);
			}
			return NavigateAsync(typeof(AccesorrySettingsEnableBluetoothAndroidViewModel), backButtonIsEnabled: false);
		}
		// Reached for every state not matched above.
		return NavigateAsync(typeof(AccessorySettingsLoadingViewModel), backButtonIsEnabled: false);
	}

	/// <summary>
	/// Reruns the full decision rather than going straight to loading, so a Bluetooth change made
	/// in the meantime is honoured.
	/// </summary>
	private void FlowNavigationEvents_UserPressedTryAgainNotFoundDevice(object sender, EventArgs e)
	{
		StartNavigation();
	}

	/// <summary>
	/// Opens the error page non-modally, with the back button disabled by the default argument.
	/// </summary>
	private void FlowNavigationEvents_AccessoryNotFound(object sender, EventArgs e)
	{
		NavigateAsync(typeof(AccessorySettingsErrorViewModel));
	}
	
	/// <summary>
	/// The only navigation here opened as modal, so it appears as a dialog.
	/// </summary>
	private void FlowNavigationEvents_AccessoryNotMagicPaired(object sender, EventArgs e)
	{
		// show locked until magicc paired dialog
		NavigateAsync(typeof(Dialogs.AccessoryMagicPairingNeededDialogViewModel), isModal: true);
	}

	private void FlowNavigationEvents_AccessoryFound(object sender, Interfaces.AccessoryEventArgs e)
	{
		// The found accessory replaces the stored parameter first, so the settings page and all
		// later pages receive it.
		AccessoryDevice = e.AccesoryParameter;
		NavigateAsync(typeof(AccessorySettingsViewModel));
	}

	/// <summary>
	/// Bluetooth state is read again, so this lands on loading only if the manager now reports a
	/// usable state.
	/// </summary>
	private void FlowNavigationEvents_BluetoothEnabled(object sender, EventArgs e)
	{
		StartNavigation();
	}

	/// <summary>
	/// Same recheck as after enabling Bluetooth. A state that is still Unknown would lead back to
	/// the permission page.
	/// </summary>
	private void FlowNavigationEvents_PermissionGranted(object sender, EventArgs e)
	{
		StartNavigation();
	}
}
