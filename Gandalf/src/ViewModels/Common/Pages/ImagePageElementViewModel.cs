/*
 * An image-only element whose content mode defaults to Center, built through a single factory.
 */
using Gandalf.ROS.Common;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public class ImagePageElementViewModel : PageElementViewModel
    {
        public IconViewModel Image
        {
            get; set;
        }

        public ViewContentMode ContentMode
        {
            get; set;
        } = ViewContentMode.Center;

        /// <summary>
        /// Without a tint, the icon color is PelnoDor.Empty, and the image name also serves as the
        /// icon's UITestID.
        /// </summary>
        public static ImagePageElementViewModel CreateWithImage(string imageName, PelnoDor? tintColor = null, ViewContentMode contentMode = ViewContentMode.Center)
        {
            return new ImagePageElementViewModel { 
                Image = new IconViewModel { IconName = imageName, NormalColor = tintColor ?? PelnoDor.Empty, UITestID = imageName }, 
                ContentMode = contentMode
            };
        }
   }

}
