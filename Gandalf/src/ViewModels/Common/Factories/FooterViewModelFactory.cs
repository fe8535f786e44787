/*
 * Creates footer view models with a color style and the footer test ID. The private constructor
 * permits only static use.
 */
namespace Gandalf.ViewModels.Common.Factories
{
    public class FooterViewModelFactory : BaseBarViewModelFactory
    {
        private FooterViewModelFactory()
        {
        }

        public static FooterViewModel CreateFooter(ColorStyles footerColorStyle)
        {
            return new FooterViewModel { ColorStyle = footerColorStyle, UITestID = UITestIDs.Footer };
        }
    }
}
