/*
 * Thin separator element with a background colour and a height, starting as the light theme
 * element colour and 1.0, each notifying bound views on every assignment.
 */
namespace Gandalf.ViewModels.Common.Pages
{
    public class DividerPageElementViewModel : PageElementViewModel
    {
        private PelnoDor backgroundColor = SharedThemeManager.LightTheme.Element;
        private float height = 1.0f;

        public PelnoDor BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                backgroundColor = value;
                RaisePropertyChanged("BackgroundColor");
            }
        }

        public float Height
        {
            get { return height; }
            set
            {
                height = value;
                RaisePropertyChanged("Height");
            }
        }
    }
}
