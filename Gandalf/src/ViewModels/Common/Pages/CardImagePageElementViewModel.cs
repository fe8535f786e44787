/*
 * Image page element drawn on a card, adding a card colour and a surrounding background colour
 * that start as two light theme background shades and notify on change.
 */
namespace Gandalf.ViewModels.Common.Pages
{
    public class CardImagePageElementViewModel : ImagePageElementViewModel
    {
        private PelnoDor cardColor = SharedThemeManager.LightTheme.Background2;
        private PelnoDor backgroundColor = SharedThemeManager.LightTheme.Background;

        public PelnoDor CardColor
        {
            get { return cardColor; }
            set { SetProperty(ref cardColor, value); }
        }

        public PelnoDor BackgroundColor
        {
            get { return backgroundColor; }
            set { SetProperty(ref backgroundColor, value); }
        }
    }
}
