/*
 * Applies switch and slider changes from the UI to their settings item and then makes the control
 * match the value actually kept. WriteValue is the overridable hook that performs the write. If it
 * reports failure, the item's previous value is pushed back into the control. Neither handler is
 * awaited by its caller, and only switch changes refresh visibility once processing ends.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Extensions;
using Gandalf.ViewModels.Common;

namespace Gandalf.ViewModels.SettingsItem
{
	public class SimpleSettingsItemViewModel : BaseSettingsItemViewModel
	{
		public SimpleSettingsItemViewModel(IHeaderSettingsItem targetSettings)
			: base(targetSettings)
		{
		}

		protected virtual async Task<bool> WriteValue(Func<Task<bool>> setValue)
		{
			return await setValue();
		}

		protected override void SwitchValueChanged(SwitchViewModel switchViewModel, ISwitchSettings switchSetting, bool value)
		{
			ProcessSwitchValueChanged(switchViewModel, switchSetting, value)
				.ContinueWith(_ => SetVisibility())
				.FireAndForgetSafeAsync();
		}

		protected override void SliderValueChanged(SeekBarViewModel sliderViewModel, ISliderSettings sliderSetting, int value)
		{
			ProcessSliderValueChanged(sliderViewModel, sliderSetting, value).FireAndForgetSafeAsync();
		}

		async Task ProcessSliderValueChanged(SeekBarViewModel sliderViewModel, ISliderSettings sliderItem, int value)
		{
			// Example: the slider moves to 7 while the stored value is 5. If the write returns
			// false, finalValue is 5, the control is reset to 5 and the item keeps 5.
			var finalValue = (await WriteValue(() => sliderItem.WriteSliderValue(value))) ? value : sliderItem.SliderValue;

			if (sliderViewModel.Progress != finalValue)
			{
				sliderViewModel.SetProgressValue(finalValue);
			}

			sliderItem.SliderValue = finalValue;
		}

		async Task ProcessSwitchValueChanged(SwitchViewModel switchViewModel, ISwitchSettings switchItem, bool value)
		{
			var finalValue = (await WriteValue(() => switchItem.WriteSwitchValue(value))) ? value : switchItem.SwitchValue;

			// The control is updated only when it differs, so a successful write leaves the
			// control as the user set it.
			if (switchViewModel.SelectedValue != finalValue)
			{
				switchViewModel.SetSelectedValue(finalValue);
			}

			switchItem.SwitchValue = finalValue;
		}
	}
}
