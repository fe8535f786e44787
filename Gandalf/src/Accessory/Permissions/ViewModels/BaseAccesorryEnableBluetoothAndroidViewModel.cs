/*
 * Shows an Android screen asking the user to switch Bluetooth on. The primary button asks the
 * platform helper to turn the Bluetooth service on. When that succeeds it calls
 * OnBluetoothEnabled, which by default raises BluetoothEnabled on the flow navigation events so
 * subscribers can move the flow on. The navigation bar button only closes the page.
 */
using System;
using System.Threading.Tasks;
using H.Interfaces;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Classes;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.BLE;
using CyveZo.App.Model.Managers;

namespace Gandalf.Accessory.Permissions.ViewModels
{
	public class BaseAccesorryEnableBluetoothAndroidViewModel<TParameter>
	    : BaseStandardViewModel<TParameter>
	{
		private readonly IMobilePlatformHelper _mobilePlatformHelper;
		private readonly IBLEManager _bleManager;
        private readonly IAccessorySettingsFlowNavigationEvents _flowNavigationEvents;

        public BaseAccesorryEnableBluetoothAndroidViewModel(IMvxNavigationService navigationService, IMobilePlatformHelper mobilePlatformHelper, IBLEManager bleManager, IAccessorySettingsFlowNavigationEvents flowNavigationEvents)
			: base(navigationService)
		{
			_mobilePlatformHelper = mobilePlatformHelper ?? throw new ArgumentNullException(nameof(mobilePlatformHelper));
			_bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
	        _flowNavigationEvents = flowNavigationEvents ?? throw new ArgumentNullException(nameof(flowNavigationEvents));
        }

		public override async Task Initialize()
		{
			await base.Initialize();

			ImagePath = "bluetooth";
			NavigationBarTitleLabel.Text = new StringsIds("BluetoothEnableButtonText");
			Title.Text = new StringsIds("BluetoothEnableButtonText");
			Description.Text = new StringsIds("ACCBTOff");
			PrimaryAction.Label.Text = new StringsIds("BluetoothEnableButtonText");
			PrimaryActionVisible = true;
		}

		protected override async Task DoPrimaryCommand()
		{
			await base.DoPrimaryCommand();

			// Only the Android-specific helper interface can make this request. With any other
			// helper, or when the request returns false, nothing happens and the page stays.
			if (_mobilePlatformHelper is IMobilePlatformHelper.IDroidMobilePlatformHelper mobilePlatformHelper && await mobilePlatformHelper.RequestTurnOnBluetoothService())
			{
				OnBluetoothEnabled();
			}
		}

		/// <summary>
		/// Unlike DoPrimaryCommand, this does not call the base implementation, so closing the page
		/// is the only effect.
		/// </summary>
		protected override async Task DoRightNavigationBarCommand()
		{
			await NavigationService.Close(this);
		}
		
		/// <summary>
		/// Subclasses can override this to react differently; calling base keeps the
		/// BluetoothEnabled event.
		/// </summary>
		protected virtual void OnBluetoothEnabled()
		{
			_flowNavigationEvents.RaiseBluetoothEnabled();
		}

	}
}
