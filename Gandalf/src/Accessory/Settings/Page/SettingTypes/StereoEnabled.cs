/*
 * Backs an on/off stereo setting for the accessory. The switch starts at the value the caller
 * passes. Writing sends the value to the device and logs a tracking event with the accessory type
 * only when Item2 of the result reports success.
 */
using System.Threading.Tasks;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Tracking;
using Gandalf.Classes;
using Gandalf.ViewModels.SettingsItem;
using Tracking.Gandalf.Events;

namespace Gandalf.Accessory.Settings.Page.SettingTypes
{
	class StereoEnabled : ISwitchSettings, IHeaderSettingsItem
	{
		public StringsIds HeaderText { get; } = new StringsIds("ACCSettingsStereoTitle");
		public StringsIds DescriptionText { get; } = new StringsIds("ACCSettingsStereoBody");

		readonly IAccessoryDevice _accessory;
        readonly ITracker _tracker;
		
		public bool SwitchValue { get; set; }

		public StereoEnabled(IAccessoryDevice accessory, bool enabled, ITracker tracker)
		{
			_accessory = accessory;
			_tracker = tracker;
			SwitchValue = enabled;
		}

		/// <summary>
		/// Returns the device's success flag and leaves SwitchValue as it was, whatever the
		/// outcome.
		/// </summary>
		public async Task<bool> WriteSwitchValue(bool value)
		{
			var setStereoResult = await _accessory.SetStereoEnabled(value);
			var successOfOperation = setStereoResult.Item2;
			if (successOfOperation) {
				_tracker.GetEvent<IAccessorySettingEvent>().AccessoryStereoState(_accessory.AccessoryType, value);
			}
			return successOfOperation;
		}

		public bool IsToggleSetting => false;
	}
}
