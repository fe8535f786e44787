/*
 * Backs a volume slider that also answers as a switch. The slider range comes from
 * AccessorySettingsConfiguration. SwitchValue is fixed at construction to whether the starting
 * volume is nonzero. Writes go straight to the device with no tracking.
 */
using System.Threading.Tasks;
using CyveZo.App.Accessory.Device;
using Gandalf.Classes;
using Gandalf.ViewModels.SettingsItem;

namespace Gandalf.Accessory.Settings.Page.SettingTypes
{
	class Volume : ISliderSettings, IHeaderSettingsItem
	{
		public StringsIds HeaderText { get; } = new StringsIds("TODO_AWAITING_UX", "Test (will be removed) - Volume");
		public StringsIds DescriptionText { get; } = new StringsIds("TODO_AWAITING_UX", "Change the volume of the current audio source \n Will be removed from the settings page");

		readonly IAccessoryDevice _accessory;

		public StringsIds SliderLeftText => null;
		public StringsIds SliderRightText => null;
		public int SliderMinValue { get; } = AccessorySettingsConfiguration.VolumeMinValue;
		public int SliderMaxValue { get; } = AccessorySettingsConfiguration.VolumeMaxValue;
		public int SliderIncrement { get; } = AccessorySettingsConfiguration.VolumeIncrement;
		public int SliderValue { get; set; }

		public Volume(IAccessoryDevice accessory, int value)
		{
			_accessory = accessory;
			SliderValue = value;
			SwitchValue = value != 0;
		}

		public async Task<bool> WriteSliderValue(int value)
		{
			var setVolumeResult = await _accessory.SetVolume(value);
			var success = setVolumeResult.Item2;
			return success;
		}

		public bool SwitchValue { get; }
		/// <summary>
		/// Maps the switch onto the slider: false writes 0 and true writes the stored SliderValue.
		/// For example, with SliderValue 6, true sends 6 and false sends 0. If SliderValue is 0,
		/// both write 0.
		/// </summary>
		public async Task<bool> WriteSwitchValue(bool value)
		{
			return await WriteSliderValue(value ? SliderValue : 0);
		}
	}
}
