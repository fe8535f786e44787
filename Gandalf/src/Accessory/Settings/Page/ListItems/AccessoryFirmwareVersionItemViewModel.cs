/*
 * Builds one footnote-styled label that shows the accessory firmware version from the flow
 * parameter.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using DRANOZA.UI.Styles;

namespace Gandalf.Accessory.Settings.Page.ListItems;

public class AccessoryFirmwareVersionItemViewModel : MvvmCross.ViewModels.MvxViewModel
{
	private LabelViewModel _label;
	public LabelViewModel Label
	{
		get => _label;
		set => SetProperty(ref _label, value);
	}

	/// <summary>
	/// The text is formatted once at construction, so a later version change needs a new item; the
	/// settings page replaces this item after a firmware update.
	/// </summary>
	public AccessoryFirmwareVersionItemViewModel(Base.AccessorySettingsFlowParameter parameter)
	{
		var style = SharedThemeManager.LightTheme.FontStyles.BodyTextFootnote;
		style.TextColor = SharedThemeManager.LightTheme.Divider;

		Label = new LabelViewModel
		{
			Text = new StringsIds("ACCFirmwareVersion").Format(parameter.DeviceFirmwareVersion),
			FontStyle = style
		};
	}
}
