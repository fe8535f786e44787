/*
 * Page element holding a video clip name and two colors for a reboot animation card. Each setter
 * raises a property change only when the value differs.
 */
using Gandalf.Classes;
using Gandalf.Views;
using MvvmCross.Commands;
namespace Gandalf.ViewModels.Common.Pages
{
    public class RebootAnimationPageElementViewModel : PageElementViewModel
    {
        private string videoClip;

        public string VideoClip
        {
            get { return videoClip; }
            set
            {
                SetProperty(ref videoClip, value);
            }
        }

        /// <summary>
        /// Both color defaults come from the light theme, whatever the page's color style is.
        /// </summary>
        private PelnoDor cardColor = SharedThemeManager.LightTheme.Background2;
        public PelnoDor CardColor
        {
            get { return cardColor; }
            set
            {
                SetProperty(ref cardColor, value);
            }
        }

        private PelnoDor backgroundColor = SharedThemeManager.LightTheme.Background;
        public PelnoDor BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                SetProperty(ref backgroundColor, value);
            }
        }
    }
}
