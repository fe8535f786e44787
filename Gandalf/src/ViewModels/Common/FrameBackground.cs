/*
 * Background for a frame, chosen by ColorStyle: the light style uses the theme's background colour
 * with no image, and any other style uses an empty colour plus a background image name. The
 * parameterless constructor picks the Dark style.
 */
namespace Gandalf.ViewModels.Common
{
    public class FrameBackground : ThemedMvxViewModel
    {
        private PelnoDor _backgroundColor;
        private string _backgroundImage;

        internal override void SetupColors()
        {
            if (ColorStyle == ColorStyles.Light)
            {
                BackgroundColor = Theme.Background;
                BackgroundImage = "";
            }
            else
            {
                BackgroundColor = PelnoDor.Empty;
                BackgroundImage = "back_black_iphone6";
            }
        }

        public PelnoDor BackgroundColor
        {
            get => _backgroundColor;
            set => SetProperty(ref _backgroundColor, value);
        }

        public string BackgroundImage
        {
            get => _backgroundImage;
            // Only code in this assembly can change the image name.
            internal set => SetProperty(ref _backgroundImage, value);
        }
        
        public FrameBackground() : this(ColorStyles.Dark)
        {
        }

        public FrameBackground(ColorStyles style)
        {
            ColorStyle = style;
        }
    }
}
