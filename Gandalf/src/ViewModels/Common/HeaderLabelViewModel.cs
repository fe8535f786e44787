/*
 * Label styled as a title: the base colours are applied first, then the theme's title font.
 */
namespace Gandalf.ViewModels.Common
{
    public class HeaderLabelViewModel : LabelViewModel
    {
        internal override void SetupColors()
        {
            base.SetupColors();
            FontStyle = Theme.FontStyles.Title;
        }
    }
}
