/*
 * Backs a slider setting for the accessory's sound delay. The range and step come from
 * AccessorySettingsConfiguration, and the caller seeds the starting value. Writing sends the value
 * to the device and records a tracking event only when the device reports success.
 */
using System.Threading.Tasks;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Tracking;
using Gandalf.Classes;
using Gandalf.ViewModels.SettingsItem;
using Tracking.Gandalf.Events;

namespace Gandalf.Accessory.Settings.Page.SettingTypes
{
	class SoundDelay : ISliderSettings, IHeaderSettingsItem
	{
		public StringsIds HeaderText { get; } = new StringsIds("ACCSettingsDelayTitle");
		public StringsIds DescriptionText { get; } = new StringsIds("ACCSettingsDelayBody");

		readonly IAccessoryDevice _accessory;
        readonly ITracker _tracker;

        public StringsIds SliderLeftText { get; } = new StringsIds("ACCSettingsShortDelay");
		public StringsIds SliderRightText { get; } = new StringsIds("ACCSettingsLongDelay");
		public int SliderMinValue { get; } = AccessorySettingsConfiguration.DelayMinValue;
		public int SliderMaxValue { get; } = AccessorySettingsConfiguration.DelayMaxValue;
		public int SliderIncrement { get; } = AccessorySettingsConfiguration.DelayIncrement;
		public int SliderValue { get; set; }

		public SoundDelay(IAccessoryDevice accessory, int value, ITracker tracker)
		{
			_accessory = accessory;
			_tracker = tracker;
			SliderValue = value;
		}

		/// <summary>
		/// Item2 of the device result is the success flag. SliderValue is not changed here, so the
		/// caller keeps the shown value in step. A failure returns false and records no tracking
		/// event.
		/// </summary>
		public async Task<bool> WriteSliderValue(int value)
		{
			var setSoundDelayResult = await _accessory.SetSoundDelay(value);
			var success = setSoundDelayResult.Item2;
			if (success) {
				_tracker.GetEvent<IAccessorySettingEvent>().AccessorySoundDelayValue(_accessory.AccessoryType, value);
			}
			return success;
		}
	}
}
