/*
 * Builds button view models. Each public method goes through the private generic CreateButton,
 * which sets the icon, a light-theme Button1 label, the command, the color style, an enabled state
 * and a test ID. The toolbar variant then aligns the button and its icon. The bordered variant
 * adds a brand-colored border and a brand-colored label.
 */
using MvvmCross.Commands;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Factories
{
    public static class ButtonViewModelFactory
    {
        public static ToolbarButtonViewModel CreateToolbarButton(string iconName, StringsIds title, IMvxCommand clickCommand, ColorStyles colors, Alignment alignment = Alignment.Default)
        {
            ToolbarButtonViewModel toolbarButtonViewModel = CreateButton<ToolbarButtonViewModel>(iconName, title, clickCommand, colors);
            // The same alignment is applied to the button and to its icon.
            toolbarButtonViewModel.HorizontalAlignment = alignment;
            toolbarButtonViewModel.IconHorizontalAlignment = alignment;
            return toolbarButtonViewModel;
        }

        public static ButtonViewModel CreateButton(string iconName, StringsIds text, IMvxCommand command = null, ColorStyles colorStyle = ColorStyles.Light)
        {
            return CreateButton<ButtonViewModel>(iconName, text, command, colorStyle);
        }

        public static ButtonViewModel CreateBorderedButton(string iconName, StringsIds text, IMvxCommand command = null, ColorStyles buttonColorStyle = ColorStyles.Light)
        {
            ButtonViewModel btn = CreateButton<ButtonViewModel>(iconName, text, command, buttonColorStyle);

            btn.BorderColor = SharedThemeManager.GetTheme(buttonColorStyle).Brand;
            btn.BorderWidth = 1;
            btn.BorderCornerRadius = 4;
            btn.ShowBorder = true;

            // This replaces the label font that CreateButton set. The base style always comes from
            // the light theme, and only the color follows the chosen style's brand.
            btn.Label.FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter.Bolded() // Bold font
                                  .Colored(SharedThemeManager.GetTheme(buttonColorStyle).Brand) // Colored with the brand color
                                  .NormalCased(); // Normal case text

            return btn;
        }

        /// <summary>
        /// The new() constraint lets one routine build any ButtonViewModel subtype.
        /// </summary>
        private static T CreateButton<T>(string iconName, StringsIds title, IMvxCommand clickCommand, ColorStyles buttonColorStyle) where T : ButtonViewModel, new()
        {
            T button = new T();
            button.Icon = new IconViewModel() { IconName = iconName };
            button.Label = new LabelViewModel() { Text = title, FontStyle = SharedThemeManager.LightTheme.FontStyles.Button1 };
            button.Enabled = true;
            button.Click = clickCommand;
            button.ColorStyle = buttonColorStyle;
            // Test ID examples: an icon and title text give "ImageLabelButton", a title alone
            // gives "LabelButton", and neither gives "Button".
            button.UITestID = (string.IsNullOrEmpty(iconName) ? "" : "Image") +
                (string.IsNullOrEmpty(title.Text) ? "" : "Label") + "Button";

            return button;
        }

    }
}
