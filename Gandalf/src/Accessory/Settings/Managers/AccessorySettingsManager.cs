/*
 * Runs one accessory settings flow at a time. Start stores the found device, creates a new flow
 * navigation manager, subscribes Stop to the back, exit and device-deleted events, and starts the
 * flow. Stop removes those subscriptions, finalizes the navigation manager and clears both the
 * manager and the found device. Before the first Start and after each Stop, FlowNavigationManager
 * and FoundDevice are null.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Permissions;
using Gandalf.Classes;
using Gandalf.iOS.Permissions;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.i18n.BLE;
using H.Interfaces;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.DataModels;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.BLE;
using CyveZo.App.Model;

namespace Gandalf.Accessory.Settings.Managers
{
	public class AccessorySettingsManager : IAccessorySettingsManager
	{
		private readonly IBLEManager _bleManager;
		private readonly IMvxNavigationService _navigationService;
		private readonly IGNPresenter _presenter;
		private readonly IHearingModel _hearingModel;

		#region Properties

		public AccessorySettingsFlowNavigationManager FlowNavigationManager { get; private set; }
		public IAccessorySettingsFlowNavigationEvents FlowNavigationEvents { get; }
		public IAccessoryManager AccessoryManager { get; private set; }
		public AccessorySettingsFlowParameter FoundDevice { get; set; }

		#endregion

		#region Constructors

		public AccessorySettingsManager(IBLEManager bleManager, IMvxNavigationService navigationService, IGNPresenter presenter, IAccessorySettingsFlowNavigationEvents flowNavigationEvents, IAccessoryManager accessoryManager, IHearingModel hearingModel)
		{
			_bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
			_navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
			_presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
			FlowNavigationEvents = flowNavigationEvents ?? throw new ArgumentNullException(nameof(flowNavigationEvents));
			AccessoryManager = accessoryManager ?? throw new ArgumentNullException(nameof(accessoryManager));
			_hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
		}

		#endregion

		/// <summary>
		/// Calling Start again without Stop subscribes the handlers a second time, so one back tap
		/// would then run Stop twice.
		/// </summary>
		public async Task Start(AccessorySettingsFlowParameter foundDevice)
		{
			FoundDevice = foundDevice;

			FlowNavigationManager = new AccessorySettingsFlowNavigationManager(_bleManager, _navigationService, _presenter, FlowNavigationEvents,_hearingModel);
			Attach();

			await StartFlow();
		}

		private void Attach()
		{
			FlowNavigationEvents.UserTappedBackButton += Stop;
			FlowNavigationEvents.UserTappedExitButton += Stop;
			FlowNavigationEvents.DeviceDeleted += Stop;
		}

		/// <summary>
		/// Adapts the EventHandler signature to the awaitable Stop. As async void, it does not pass
		/// exceptions from Stop back to the raiser.
		/// </summary>
		private async void Stop(object sender, EventArgs e)
		{
			await Stop();
		}

		/// <summary>
		/// Initialize runs on the new manager before StartAsync receives the found device.
		/// </summary>
		private async Task StartFlow()
		{
			FlowNavigationManager.Initialize();
			await FlowNavigationManager.StartAsync(FoundDevice);
		}
		
		/// <summary>
		/// A repeated call finds no handlers to remove and a null manager, so it only clears the
		/// properties again.
		/// </summary>
		public async Task Stop()
		{
			Detach();

			if (FlowNavigationManager != null)
				await FlowNavigationManager.Finalize();

			FlowNavigationManager = null;
			FoundDevice = null;
		}

		private void Detach()
		{
			if (FlowNavigationEvents == null)
				return;

			FlowNavigationEvents.UserTappedBackButton -= Stop;
			FlowNavigationEvents.UserTappedExitButton -= Stop;
			FlowNavigationEvents.DeviceDeleted -= Stop;
		}
	}
}
