/*
 * Page element that shows a block of text in a given font style over a background color, which
 * defaults to the light theme's background.
 */
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public class ParagraphPageElementViewModel : PageElementViewModel
    {
        public ParagraphPageElementViewModel(StringsIds text, FontStyle style)
        {
            Text = new LabelViewModel()
            {
                FontStyle = style,
                Text = text
            };
        }

        /// <summary>
        /// Gets the text for this element.
        /// </summary>
        public LabelViewModel Text { get; set; }
        public PelnoDor BackgroundColor { get; set; } = SharedThemeManager.LightTheme.Background;
    }
}
