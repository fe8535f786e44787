/*
 * Base for bar factories. SetupColors looks up the theme for the given color style and copies its
 * page style's fill and border colors onto a bar view model.
 */
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Factories
{
    public class BaseBarViewModelFactory
    {
        protected BaseBarViewModelFactory()
        {

        }

        protected virtual void SetupColors(BaseBarViewModel header, ColorStyles headerColorStyle)
        {
            PageStyle headerPageStyle = SharedThemeManager.GetTheme(headerColorStyle).PageStyle;
            header.FillColor = headerPageStyle.FillColor;
            header.BorderColor = headerPageStyle.BorderColor;
        }
    }
}
