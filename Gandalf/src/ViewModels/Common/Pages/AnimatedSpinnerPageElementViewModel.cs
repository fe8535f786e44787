/*
 * Spinner page element exposing a tint colour that starts as the light theme's brand colour.
 */
namespace Gandalf.ViewModels.Common.Pages
{
    public class AnimatedSpinnerPageElementViewModel : PageElementViewModel
    {
        public PelnoDor TintColor
        {
            get;
            set;
        } = SharedThemeManager.LightTheme.Brand;
    }
}
