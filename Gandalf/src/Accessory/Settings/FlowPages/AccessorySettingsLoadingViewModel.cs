/*
 * Connects to the chosen accessory while a progress indicator runs, then hands the collected data
 * to the flow. Initialize sets up the page and awaits ConnectToDevice. That method connects,
 * checks magic pairing against the current hearing system, and reads the firmware version,
 * automatic streaming state and settings. It then disconnects and raises AccessoryFound with a new
 * flow parameter. A failure after connecting disconnects first; every failure ends the attempt by
 * raising AccessoryNotFound or AccessoryNotMagicPaired instead. In demo mode no device is
 * contacted and a demo accessory supplies the data.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Classes;
using CyveZo.App.Accessory.Managers;
using MvvmCross.Navigation;
using Gandalf.iOS.Permissions;
using Gandalf.ViewModels.Common;
using CyveZo.App.Accessory.DataModels;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Helpers;
using CyveZo.App.Model;
using Gandalf.Managers.OpenUrlManager;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;
using Gandalf.Accessory.FirmwareUpdate.Helpers;
using Gandalf.Accessory.Demo;

namespace Gandalf.Accessory.Settings.FlowPages
{
	public class AccessorySettingsLoadingViewModel : BaseAccessorySettingsViewModel
	{
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AccessorySettingsLoadingViewModel>();

		/// <summary>
		/// Supplies the current hearing system for the magic pairing check.
		/// </summary>
		private readonly IHearingModel _hearingModel;

		#region Fields
		private bool _isProgressing;
		private ActivityIndicatorViewModel _activityIndicator;
		#endregion

        #region Constructors
        
        public AccessorySettingsLoadingViewModel(IAccessoryManager accessoryManager, IAccessorySettingsManager flowManager, IMvxNavigationService navigationService, IHearingModel hearingModel, IOpenUrlService urlService)
            : base(accessoryManager, flowManager, navigationService, urlService)
        {
	        _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
        }

		#endregion

		#region Properties

		/// <summary>
		/// Set to true in Initialize and back to false only on the two success paths. On a failure
		/// it stays true, and the raised event decides what follows.
		/// </summary>
		public bool IsProgressing
		{
			get { return _isProgressing; }
			protected set => SetProperty(ref _isProgressing, value);
		}

		public ActivityIndicatorViewModel ActivityIndicator
		{
			get => _activityIndicator;
			protected set => SetProperty(ref _activityIndicator, value);
		}

		#endregion
		
		#region Methods	
		
		public override async Task Initialize()
		{
			await base.Initialize();

			switch (Parameter.Device.AccessoryType)
			{
				case AccessoryType.Mic4:
					NavigationBarTitleLabel.Text = new StringsIds("AccPairMic4");
					ImagePath = "multimic_icon";
					break;
				case AccessoryType.TvStreamer2:
				default:
					NavigationBarTitleLabel.Text = new StringsIds("AccPairTVStreamer3");
					ImagePath = "tvstreamer_icon";
					break;
			}

			Title.Text = new StringsIds("PairAccHeaderConnecting", Resources.Strings.PairAccHeaderConnecting
				.Replace("{$accessory.name}",Parameter.Device.Name));
			ActivityIndicator = new ActivityIndicatorViewModel(new StringsIds("ConnectingACC"));
			NavigationBarTitleLabel.Text = new StringsIds(null, Parameter.Device.Name);

			PrimaryActionVisible = false;
			IsProgressing = true;

			// Awaited, so Initialize completes only after the whole connection attempt, including
			// the event raised at its end.
			await ConnectToDevice();
		}

		private async Task ConnectToDevice()
		{
			// Demo mode returns before any Bluetooth work, so none of the checks below apply to
			// it.
			if (DemoModeHelper.IsInDemoMode)
			{
				Logger.Info("{0}: Demo mode is enabled, skipping device connection", nameof(ConnectToDevice));
				await ConnectToDemoDevice();
				return;
			}

			Logger.Info("{0}: Connecting to device '{1}' and attempting to get the configuration", nameof(ConnectToDevice), Parameter.Device.Name);

			var isConnectedResult = await Parameter.Device.Connect();
			// No disconnect here, because the connection was never made.
			if(!isConnectedResult)
			{
				Logger.Error("{0}: Unable to connect to device '{1}'", nameof(ConnectToDevice), Parameter.Device.Name);
				FlowManager.FlowNavigationEvents.RaiseAccessoryNotFound();
				return;
			}

			var magicPairingResult = await MagicPairingHelper.IsAccessoryMagicPaired(Parameter.Device, _hearingModel.CurrentHearingSystem);
			if (!magicPairingResult.IsSuccess)
			{
				Logger.Error("{0}: Unable to check magic pairing status of device '{1}'", nameof(ConnectToDevice), Parameter.Device.Name);
				await Parameter.Device.Disconnect();
				FlowManager.FlowNavigationEvents.RaiseAccessoryNotFound();
				return;
			}

			// Only the value false stops the flow here; any other result goes on to the firmware
			// read.
			if (magicPairingResult.IsMagicPairingSupportedAndExist is false)
			{
				Logger.Error("{0}: No magic pairing detected between HIs and device '{1}'", nameof(ConnectToDevice), Parameter.Device.Name);
				await Parameter.Device.Disconnect();
				FlowManager.FlowNavigationEvents.RaiseAccessoryNotMagicPaired();
				return;
			}

			var getDeviceFirewareVersionResult = await Parameter.Device.GetFirmwareVersion();
			if(!getDeviceFirewareVersionResult.IsSuccess)
			{
				Logger.Error("{0}: Unable to get firmware version from device '{1}'", nameof(ConnectToDevice), Parameter.Device.Name);
				await Parameter.Device.Disconnect();
				FlowManager.FlowNavigationEvents.RaiseAccessoryNotFound();
				return;
			}
			var deviceFirmwareVersion = getDeviceFirewareVersionResult.Value;

			// A failed read does not stop the flow. The result's IsInBondMode is used as it
			// stands, and the warning logs that value as the default.
			var getAutomaticStreamingGetResult = await Parameter.Device.GetAutomaticStreaming();
			if(!getAutomaticStreamingGetResult.IsSuccess)
			{
				Logger.Warn("{0}: Unable to get automatic streaming feature from device '{1}', and is set to {2} by default", nameof(ConnectToDevice), Parameter.Device.Name, getAutomaticStreamingGetResult.IsInBondMode); // no need to stop here
			}
			var automaticStreaming = getAutomaticStreamingGetResult.IsInBondMode;

			var getSettingResult = await Parameter.Device.GetSettings();
			AccessorySettings settings = getSettingResult.Value;		
			// Failed or empty settings fall back to the device's SettingsCache; the attempt ends
			// only when that cache is also null.
			if (!getSettingResult.IsSuccess || settings is null)
			{
				Logger.Error("{0}: Unable to get settings from device '{1}'", nameof(ConnectToDevice), Parameter.Device.Name);

				settings = Parameter.Device.SettingsCache;

				if (settings is null)
				{
					await Parameter.Device.Disconnect();
					FlowManager.FlowNavigationEvents.RaiseAccessoryNotFound();
					return;
				}
			}

			// All reads are done in one connection, which is closed before the flow parameter is
			// built and the flow moves on.
			await Parameter.Device.Disconnect();

			FirmwareUpdatePackageData packageData = FirmwareHelper.GetFirmwarePackage(Parameter.Device.AccessoryType);
			Version latestSupportedFirmwareVersion = packageData != null && packageData.IsRFUPackageDataValid()
				? FirmwareHelper.GetFirmwareVersion(packageData)
				: new Version(0, 0, 0, 0);
			AccessorySettingsFlowParameter parameter = new AccessorySettingsFlowParameter(settings, Parameter.Device, deviceFirmwareVersion, latestSupportedFirmwareVersion, automaticStreaming);

			IsProgressing = false;

			Logger.Info("{0}: Disconnected from device '{1}' and the configuration has been retrieved", nameof(ConnectToDevice), Parameter.Device.Name);
			FlowManager.FlowNavigationEvents.RaiseAccessoryFound(parameter);
		}

		private async Task ConnectToDemoDevice()
		{
			await Task.Delay(500);

			Version demoFirmwareVersion = new Version(1, 0, 0, 0);

			DemoAccessoryDevice demoAccessory = new DemoAccessoryDevice(_accessoryManager, Parameter.Device.UUID);
			var demoSettingsResult = await demoAccessory.GetSettings();
			AccessorySettingsFlowParameter parameter = new AccessorySettingsFlowParameter(demoSettingsResult.Value, demoAccessory, demoFirmwareVersion, demoFirmwareVersion, true);

			demoAccessory.Dispose();
			
			IsProgressing = false;
			
			FlowManager.FlowNavigationEvents.RaiseAccessoryFound(parameter);
		}
		
		#endregion
	}
}
