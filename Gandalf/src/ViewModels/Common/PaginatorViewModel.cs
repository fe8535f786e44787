/*
 * Shows "page / total" text for a paginator, storing a zero-based current page and displaying it
 * one-based.
 */
using System.Linq.Expressions;
using Gandalf.Classes;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Common
{
    public class PaginatorViewModel : MvxViewModel
    {
        private int currentPage;
        private const int PageOffset = 1;

        /// <summary>
        /// CurrentPage is set before PaginatorLabel exists, so its setter skips the label update;
        /// the label is then created with text built from both values.
        /// </summary>
        public PaginatorViewModel(int totalPages, int currentPage = 0, ColorStyles colorStyle = ColorStyles.Dark)
        {
            TotalPages = totalPages;
            CurrentPage = currentPage;
            PaginatorLabel = new LabelViewModel
            {
                Text = PaginatorText,
                FontStyle = SharedThemeManager.GetTheme(colorStyle).FontStyles.BodyCentered
            };
        }

        /// <summary>
        /// For currentPage 2 and totalPages 5 this yields "3 / 5"; no range check is applied.
        /// </summary>
        private StringsIds PaginatorText => new StringsIds(
            UITestIDs.PaginatorText,
            $"{CurrentPage + PageOffset} / {TotalPages}"
        );

        public int CurrentPage
        {
            get => currentPage;
            set
            {
                currentPage = value;

                if (PaginatorLabel != null)
                {
                    PaginatorLabel.Text = PaginatorText;	
                    // Only PaginatorLabel is announced; no notification is raised under the name
                    // CurrentPage.
                    RaisePropertyChanged<LabelViewModel>(() => PaginatorLabel);
                }
            }
        }

        public int TotalPages { get; private set; }

        public LabelViewModel PaginatorLabel { get; private set; }

        public void SetTotalPages(int totalPages)
        {
            TotalPages = totalPages;
            if (PaginatorLabel != null)
            {
                PaginatorLabel.Text = PaginatorText;
            }
            // The notification names PaginatorText, which is a private property.
            RaisePropertyChanged(() => PaginatorText);
        }
    }
}
