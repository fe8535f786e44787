using System;

namespace Gandalf.Classes
{
    /// <summary>
    /// A collection of colors that defines the style for a page or a page container.
    /// </summary>
    public class PageStyle
    {
        public PelnoDor BorderColor { get; set; }

        public PelnoDor FillColor { get; set; }

        public PelnoDor PageBackgroundColor { get; set; }


        /// <summary>
        /// The name is only validated, never stored; a null, empty or whitespace name throws
        /// ArgumentNullException, as does a null theme.
        /// </summary>
        public PageStyle(string name, IAppTheme theme)
        {
            if(theme == null) {
                throw new ArgumentNullException(nameof(theme));
            }
            if(string.IsNullOrWhiteSpace(name)) {
                throw new ArgumentNullException(nameof(name));
            }

            // Colours are copied from the theme once, so later theme changes do not reach an
            // existing PageStyle.
            PageBackgroundColor = theme.Background;
            FillColor = theme.Background2;
            BorderColor =theme.Divider;
        }

    }
}
