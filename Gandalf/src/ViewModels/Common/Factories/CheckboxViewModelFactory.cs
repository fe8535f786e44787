/*
 * Builds enabled checkbox view models with fixed checked and unchecked icons, a light-theme
 * checkbox label font, and the given command and color style.
 */
using MvvmCross.Commands;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Factories
{
    public static class CheckboxViewModelFactory
    {
        public static readonly PelnoDor UncheckedColor = SharedThemeManager.LightTheme.Element;
        public static readonly PelnoDor CheckedColor = SharedThemeManager.LightTheme.Element;

        public static CheckboxViewModel CreateCheckbox(StringsIds title, IMvxCommand clickCommand, ColorStyles colorStyle)
        {
            // The label font comes from the light theme whatever colorStyle is. UITestID is
            // "LabelCheckbox" when the title has text and "Checkbox" otherwise.
            CheckboxViewModel checkboxViewModel = new CheckboxViewModel
            {
                CheckedIcon = "icon_checkbox_checked",
                UncheckedIcon = "icon_checkbox_unchecked",
                Label = new LabelViewModel()
                {
                    Text = title,
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.CheckboxText
                },
                Enabled = true,
                Click = clickCommand,
                ColorStyle = colorStyle,
                UITestID = (string.IsNullOrEmpty(title.Text) ? "" : "Label") + "Checkbox"
            };

            return checkboxViewModel;
        }
    }
}
