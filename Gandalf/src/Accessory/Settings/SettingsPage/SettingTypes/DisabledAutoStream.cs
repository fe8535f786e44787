/*
 * Read-only row with the auto-stream header, an unavailable message and an error icon, shown in
 * place of the switch.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.SettingsItem;

namespace Gandalf.Accessory.Settings.SettingsPage.SettingTypes;

public class DisabledAutoStream : IIconSettingsItem, IHeaderSettingsItem
{
	public StringsIds HeaderText => new StringsIds("ACCSettingsAutostreamTitle");
	public StringsIds DescriptionText => new StringsIds("ACCSettingsAutoStreamUnavailable");
	public string IconName => "error_status";
}
