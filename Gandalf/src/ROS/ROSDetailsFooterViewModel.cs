/*
 * Holds a disclaimer text and its style, which defaults to light-theme body text.
 */
namespace Gandalf.ROS
{
    public class ROSDetailsFooterViewModel
    {
        public string DisclaimerMessage { get; set; }
        public FontStyle DisclaimerMessageStyle { get; set; } = SharedThemeManager.LightTheme.FontStyles.BodyLeft;
    }
}
