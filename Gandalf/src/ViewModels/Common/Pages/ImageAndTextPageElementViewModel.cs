/*
 * An element that pairs a caption label with an image, both plain properties. CreateTinted centers
 * the text in the light theme caption style and colors the icon with the theme's Brand color.
 */
using Gandalf.ROS.Common;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public class ImageAndTextPageElementViewModel : PageElementViewModel
    {
        public LabelViewModel Text
        {
            get; set;
        }

        public IconViewModel Image
        {
            get; set;
        }

        public static ImageAndTextPageElementViewModel CreateTinted(StringsIds text, string imageName)
        {
            return new ImageAndTextPageElementViewModel {
                Text = new LabelViewModel { FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionCentered, Text = text },
                Image = new IconViewModel { IconName = imageName, NormalColor = SharedThemeManager.LightTheme.Brand }
            };
        }
   }

}
