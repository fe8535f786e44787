/*
 * Page element pairing a field name with its text; the light-theme title and body styles are
 * defaults that callers can replace.
 */
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.ROS
{
    public class ROSDetailsHeaderViewModel : PageElementViewModel
    {
        public string FieldName { get; set; }
        public string FieldText { get; set; }
        public FontStyle TitleStyle { get; set; } = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveLeft;
        public FontStyle BodyStyle { get; set; } = SharedThemeManager.LightTheme.FontStyles.BodyLeft;
    }
}
