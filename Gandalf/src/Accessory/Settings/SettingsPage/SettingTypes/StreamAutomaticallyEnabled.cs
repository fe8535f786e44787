/*
 * Switch that turns auto streaming on or off for one accessory across the current hearing system.
 * For each online instrument, WriteSwitchValue finds the stream source whose bonded serial matches
 * the accessory's advertised serial, then writes the value to that source's program slot.
 */
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels.SettingsItem;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Model;

namespace Gandalf.Accessory.Settings.SettingsPage.SettingTypes;

public class StreamAutomaticallyEnabled(IAccessoryDevice accessory, bool enabled, IHearingModel hearingModel)
	: ISwitchSettings, IHeaderSettingsItem
{
	private readonly IAccessoryDevice _accessory = accessory;
	private readonly IHearingModel _hearingModel = hearingModel;

	public StringsIds HeaderText { get; } = new("ACCSettingsAutostreamTitle");

	public StringsIds DescriptionText { get; } = new("ACCSettingsAutostreamBody");

	public bool SwitchValue { get; set; } = enabled;

	public bool IsToggleSetting => false;

	public async Task<bool> WriteSwitchValue(bool value)
	{
		// Becomes true once any instrument was written. It stays false if no online instrument has
		// a matching source. Example: only the left instrument online and matched gives one write
		// and true.
		bool success = false;
		foreach (var instrument in _hearingModel.CurrentHearingSystem.Instruments.Where(hi => hi.State == HearingInstrumentState.Online))
		{
			var streamSource = instrument.StreamSources.FirstOrDefault(ss => ss.BondedSerialNumber.SequenceEqual(_accessory.AdvertisementPackage.Serialnumber));
			if (streamSource != null)
			{
				await instrument.SetAutoStreamEnabled(streamSource.ProgramSlot, value);
				success = true;
			}
		}

		return success;
	}
}
