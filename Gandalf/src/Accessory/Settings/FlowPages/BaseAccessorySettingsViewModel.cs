/*
 * Base class for the accessory settings flow pages. The constructor registers the new page as
 * current with the flow navigation manager, Prepare subscribes to device deletion, and Initialize
 * shows the device name and all three actions. The left button leaves the flow by raising
 * UserTappedBackButton, and the right button opens the edit dialog as a modal. Deleting the shown
 * device opens the Bluetooth settings, except for demo devices, and raises DeviceDeleted. Both
 * exits first remove the deletion handler through UnsubscribeFromEvents, which subclasses can
 * extend.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Dialogs;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Classes;
using Gandalf.i18n.BLE;
using Gandalf.Managers.FlowNavigationManager;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.ViewModels.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Managers;

namespace Gandalf.Accessory.Settings.FlowPages
{
	public class BaseAccessorySettingsViewModel : BaseStandardViewModel<AccessorySettingsFlowParameter>
	{
		#region Fields

		protected readonly IAccessoryManager _accessoryManager;
		protected readonly IOpenUrlService _urlService;

		#endregion

		#region Construnctors

		public BaseAccessorySettingsViewModel(IAccessoryManager accessoryManager, IAccessorySettingsManager flowManager, IMvxNavigationService navigationService, IOpenUrlService urlService)
			: base(navigationService)
		{
			_accessoryManager = accessoryManager ?? throw new ArgumentNullException(nameof(accessoryManager));
			_urlService = urlService ?? throw new ArgumentNullException(nameof(urlService));
			FlowManager = flowManager ?? throw new ArgumentNullException(nameof(flowManager));
			// Registration happens at construction, before Prepare or Initialize run.
			FlowManager.FlowNavigationManager.RegisterViewModelAsCurrent(this);
		}

		#endregion

		#region Properties

		public IAccessorySettingsManager FlowManager { get;  }

		#endregion

		#region Methods

		public override async Task Initialize()
		{
			await base.Initialize();

			NavigationBarTitleLabel.Text = new StringsIds(null, Parameter.Device.Name);
			LeftNavigationBarActionVisible = true;
			RightNavigationBarActionVisible = true;
			PrimaryActionVisible = true;
		}
		
		public override void Prepare(AccessorySettingsFlowParameter parameter)
		{
			base.Prepare(parameter);
			// From here on the page keeps a handler on the accessory manager until the back button
			// or the deletion of its own device removes it.
			_accessoryManager.DeviceDeleted += AccessoryManager_DeviceDeleted;
		}

		/// <summary>
		/// The iconName argument is ignored: the button always gets "edit_icon".
		/// </summary>
		protected override ButtonViewModel CreateRightNavigationBarButton(IMvxCommand command, StringsIds text = null, string iconName = "icon_close_m")
		{
			return base.CreateRightNavigationBarButton(command, text, iconName: "edit_icon");
		}

		protected override async Task DoRightNavigationBarCommand()
		{
			// The edit dialog receives this page's parameter and opens with its back button
			// disabled.
			await FlowManager.FlowNavigationManager.NavigateAsync(
	            new FlowNavigationParameters<AccessorySettingsFlowParameter>(
		            typeof(AccessoryEditDialogViewModel), 
		            backButtonIsEnabled: false, 
		            viewModelParameter: Parameter), isModal: true);
		}

		/// <summary>
		/// Unsubscribes before raising the back event, which can stop the whole flow, so the page
		/// no longer reacts to deletions afterwards.
		/// </summary>
		protected override Task DoLeftNavigationBarCommand()
		{
			UnsubscribeFromEvents();
			FlowManager.FlowNavigationEvents.RaiseUserTappedBackButton();

			// In demo mode the device is cast to DemoAccessoryDevice, and the cast throws
			// InvalidCastException for any other type.
			if (DemoModeHelper.IsInDemoMode)
				((Demo.DemoAccessoryDevice)Parameter.Device).Dispose();

			return Task.CompletedTask;
		}

		protected virtual void UnsubscribeFromEvents()
		{
			_accessoryManager.DeviceDeleted -= AccessoryManager_DeviceDeleted;
		}

		/// <summary>
		/// Deletions of other devices are ignored. For the shown device the handler is removed
		/// first, so a repeated notification is not handled again.
		/// </summary>
		private void AccessoryManager_DeviceDeleted(object sender, Guid deviceId)
		{
			if (deviceId != Parameter.Device.UUID) return;
				
			UnsubscribeFromEvents();

			if (!Parameter.Device.IsDemoDevice) 
			{
				_urlService.OpenBluetoothSettings();
			}

			FlowManager.FlowNavigationEvents.RaiseDeviceDeleted();
		}

		#endregion
	}
	
}
