/*
 * Builds the toolbar button for a consent step. The state picks the icon, the label and the icon
 * tint, and both handled states then get the same background and disabled colors. Any state other
 * than declined or accepted yields null, and the caller gets that null unchanged.
 */
using CyveZo.App.Model;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using Gandalf.ViewModels.Common.Factories;

namespace Gandalf.Consent
{
    /// <summary>
    /// Factory that generates consent toolbar button view models based on
    /// inputed consent item state
    /// </summary>
    public static class ConsentButtonViewModelFactory
    {
        /// <summary>
        /// Creates toobar button view model
        /// </summary>
        /// <remarks>
        /// The implementation uses a standard toolbar layout
        /// and only changes icon and the text in the toolbar button
        /// </remarks>
        /// <param name="state">State that specifies toolbar button layout</param>
        /// <param name="command">Command executed when touched</param>
        /// <returns><see cref="ToolbarButtonViewModel"/> instance</returns>
        public static ToolbarButtonViewModel Create(
            ConsentStepState state,
            IMvxCommand command)
        {
            // Stays null when the state matches neither case, which also skips the shared color
            // setup below.
            ToolbarButtonViewModel btn = null;
            switch (state)
            {
                case ConsentStepState.Declined:
                    {
                       // Decline tints its icon with the Alert color and Accept below uses
                       // Success; apart from icon and label the two branches are identical, both
                       // moving the icon to the left after creation.
                       btn = ButtonViewModelFactory.CreateToolbarButton("icon_dot_denei_selected_m", new StringsIds("ConsentPopupToolbarItemDecline"), command, ColorStyles.Light, Alignment.Center);
                        btn.Icon.NormalColor = SharedThemeManager.LightTheme.Alert;
                        btn.IconHorizontalAlignment = Alignment.Left;
                        break;
                    }
                case ConsentStepState.Accepted:
                    {
                        btn = ButtonViewModelFactory.CreateToolbarButton("icon_dot_check_selected_s", new StringsIds("ConsentPopupToolbarItemAgree"), command, ColorStyles.Light, Alignment.Center);
                        btn.Icon.NormalColor = SharedThemeManager.LightTheme.Success;
                        btn.IconHorizontalAlignment = Alignment.Left;
                        break;
                    }
            }

            if (btn != null)
            {
                // Normal and pressed share the Element color, so pressing the button does not
                // change its background; the disabled state uses a fixed hex color.
                btn.NormalColor = SharedThemeManager.LightTheme.Element; 
                btn.PressedColor = SharedThemeManager.LightTheme.Element;
                btn.DisabledColor = PelnoDor.FromHex("#7b7b7b");
            }

            return btn;
        }
    }
}
