/*
 * Fluent helpers that return a FontStyle with one setting changed: weight "Bold", a given PelnoDor
 * text colour, upper-casing turned off, or a horizontal alignment. Calls chain, for example
 * fs.Bolded().Aligned(Alignment.Center).
 */
namespace Gandalf
{
    public static class FontStyleExtensions
    {
        public static FontStyle Bolded(this FontStyle fs)
        {
            var style = fs;
            style.Weight = "Bold";
            return style;
        }
        
        public static FontStyle Colored(this FontStyle fs, PelnoDor color)
        {
            var style = fs;
            style.TextColor = color;
            return style;
        }
        
        public static FontStyle NormalCased(this FontStyle fs)
        {
            var style = fs;
            style.ForceToUpperCase = false;
            return style;
        }
        
        public static FontStyle Aligned(this FontStyle fs, Alignment horizontalAligment)
        {
            var style = fs;
            style.HorizontalAlignment = horizontalAligment;
            return style;
        }
    }
}
