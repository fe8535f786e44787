/*
 * Steps the user through a four-page insertion guide, keeping the image, title and pagination
 * indicator in step with a one-based page counter. Each primary press advances one page, and the
 * button label turns to the done text on the last page. Pressing it there, or pressing the right
 * navigation bar action on any page, raises the insertion-guide-completed event.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.FitPic.Interfaces;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.FitPic.ViewModels
{
    public class FitPicInsertionGuideViewModel : BaseFitPicViewModel
    {
        /// <summary>
        /// One-based. The arrays below keep a placeholder at index 0, which is never read because
        /// the counter starts at 1 and only increases.
        /// </summary>
        private int _currentPage = 1;

        private readonly string[] _fitpicGuideImages =
        {
        string.Empty,
        "fit_pic_guide_1",
        "fit_pic_guide_2",
        "fit_pic_guide_3",
        "fit_pic_guide_4"
    };

        /// <summary>
        /// Must keep the same length as the guide images and titles, since all three are indexed by
        /// CurrentPage.
        /// </summary>
        private readonly string[] _paginationImages =
        {
        string.Empty,
        "fit_pic_pagination_1",
        "fit_pic_pagination_2",
        "fit_pic_pagination_3",
        "fit_pic_pagination_4"
    };

        private readonly List<StringsIds> _titles = new List<StringsIds>
    {
        new StringsIds(),
        new StringsIds("FitPicGuideScreen1"),
        new StringsIds("FitPicGuideScreen2"),
        new StringsIds("FitPicGuideScreen3"),
        new StringsIds("FitPicGuideScreen4")
    };

        public int CurrentPage
        {
            get => _currentPage;
            private set
            {
                // On a real change it also notifies the dependent pagination image and the primary
                // action, so the indicator and the button refresh together.
                if (this.SetProperty(ref _currentPage, value))
                {
                    RaisePropertyChanged(() => CurrentPage);
                    RaisePropertyChanged(() => PaginationImageSource);
                    RaisePropertyChanged(() => PrimaryAction);
                }
            }
        }

        public string PaginationImageSource => _paginationImages[CurrentPage];

        public FitPicInsertionGuideViewModel(IMvxNavigationService navigationService,
        FenreVioPicManager fitPicManager) : base(navigationService, fitPicManager)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            NavigationBarVisible = true;
            ImagePath = _fitpicGuideImages[CurrentPage];
            Title.Text = _titles[CurrentPage];
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreatePrimaryButton(command, new StringsIds("EntryflowButtonNext"));
        }

        protected override Task DoPrimaryCommand()
        {
            LoadNextPage();

            return Task.CompletedTask;
        }


        private void LoadNextPage()
        {
            // With five entries the last page is 4, and pressing there closes the guide. On page 3
            // the label switches to the done text and the counter moves to 4, so page 4 already
            // shows done before its press closes.
            if (CurrentPage == _fitpicGuideImages.Length - 1)
            {
                Close(); return;
            }

            if (CurrentPage == _fitpicGuideImages.Length - 2)
            {
                PrimaryAction.Label.Text = new StringsIds("ProgOverviewButtonDone");
            }
            // Keeps the counter from moving past the last index of the arrays.
            if (CurrentPage < _fitpicGuideImages.Length - 1)
            {
                CurrentPage++;
                ImagePath = _fitpicGuideImages[CurrentPage];
                Title.Text = _titles[CurrentPage];
            }
        }

        protected override Task DoRightNavigationBarCommand()
        {
            Close();

            return Task.CompletedTask;
        }

        private void Close()
        {
            FitPicManager.FlowNavigationEvents.RaiseDidCompleteInsertionGuide();
        }
    }
}
