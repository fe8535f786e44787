/*
 * Page element holding one message and its style, which defaults to light-theme body text.
 */
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.ROS
{
    public class ROSDetailsMessageViewModel : PageElementViewModel
    {
        public string Message { get; set; }
        public FontStyle MessageStyle { get; set; } = SharedThemeManager.LightTheme.FontStyles.BodyLeft;
    }
}
