/*
 * Switch for an accessory's Auracast encryption, where true means encryption is off.
 * WriteSwitchValue sends the negated value to the device and reports the new state to the tracker
 * only when the write succeeds.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels.SettingsItem;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Tracking;
using Tracking.Gandalf.Events;

namespace Gandalf.Accessory.Settings.SettingsPage.SettingTypes;

internal class EncryptionEnabled(IAccessoryDevice accessory, bool enabled, ITracker tracker)
	: ISwitchSettings, IHeaderSettingsItem
{
	private readonly IAccessoryDevice _accessory = accessory;

	private readonly ITracker _tracker = tracker;
	public StringsIds HeaderText { get; } = new StringsIds("ACCSettingsPublicAuracast");

	public StringsIds DescriptionText { get; } = new StringsIds("ACCSettingsAuracastBody");

	public bool SwitchValue { get; set; } = enabled;

	public async Task<bool> WriteSwitchValue(bool value)
	{
		// Example: turning the switch on (true) calls SetEncryptionEnabled(false). The first tuple
		// element is discarded.
		var (_, success) = await _accessory.SetEncryptionEnabled(!value);
		if (success)
		{
			_tracker.GetEvent<IAccessorySettingEvent>().AccessoryAuracastState(_accessory.AccessoryType, !value);
		}
		return success;
	}
	public bool IsToggleSetting => false;
}
