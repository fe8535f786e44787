/*
 * Builds header view models. CreateHeader sets the title and color style, and CreateSaveHeader
 * chains a Cancel button on the left and a Save button on the right onto that header.
 */
using MvvmCross.Commands;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Factories
{
    public class HeaderViewModelFactory : BaseBarViewModelFactory
    {
        private HeaderViewModelFactory() { }

        public static HeaderViewModel CreateSaveHeader(StringsIds title, ColorStyles headerColorStyle, IMvxCommand saveCommand, IMvxCommand cancelCommand)
        {
            return CreateHeader(title, headerColorStyle).AddButton(new StringsIds("SystemSaveHeaderLabelCancel"), cancelCommand, Alignment.Left)
                    .AddButton(new StringsIds("SystemSaveHeaderLabelSave"), saveCommand, Alignment.Right);
        }

        public static HeaderViewModel CreateHeader(StringsIds title, ColorStyles headerColorStyle)
        {
            // The nested initializer sets Text on the Title the header already owns; it does not
            // create a new label.
            return new HeaderViewModel { Title = { Text = title }, ColorStyle = headerColorStyle };
        }

        private static FontStyle GetFontStyle(ColorStyles headerColorStyle)
        {
            return SharedThemeManager.GetTheme(headerColorStyle).FontStyles.Title;
        }
    }
}
