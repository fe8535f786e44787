/*
 * Holds a spinner's label with a fixed light-theme body font and text from the constructor;
 * SpinnerColor reads the current theme's brand color on each access.
 */
using Gandalf.Classes;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Common
{
    public class SpinnerViewModel : MvxViewModel
    {
        public PelnoDor SpinnerColor => SharedThemeManager.Theme.Brand;
        public LabelViewModel Label { get; } = new LabelViewModel()
        {
            FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyTextRegular,
        };

        public SpinnerViewModel(StringsIds label)
        {
            Label.Text = label;
        }
    }
}
