/*
 * Page element that shows an alert icon beside a caption-styled message. Create returns the same
 * icon and style that CreateExceptionItems in the base details view model builds inline.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.ROS
{
    public class ROSDetailsExceptionViewModel : PageElementViewModel
    {
        public static ROSDetailsExceptionViewModel Create(StringsIds message)
        {
            return new ROSDetailsExceptionViewModel
            {
                Message = new LabelViewModel
                {
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                    Text = message
                },
                Icon = new IconViewModel
                    { IconName = "con_alert_m", NormalColor = PelnoDor.Empty }
            };
        }

        public LabelViewModel? Message { get; set; }

        public IconViewModel? Icon { get; set; }
    }
}
