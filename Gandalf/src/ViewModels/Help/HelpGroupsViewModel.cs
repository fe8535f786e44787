/*
 * Pages through a list of help items: previous and next toolbar buttons move a page index that is
 * stored in the footer's paginator rather than here. CreateFooter must run before CurrentPage is
 * read or any page changes, since the getter and the button checks read the footer. Every page
 * change re-runs both can-execute checks and copies their results into the buttons' Enabled flags.
 * Pages can also be set by index or by item through the two public commands.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using CyveZo.App.Model.Analytics;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.External;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System.Collections.ObjectModel;

namespace Gandalf.ViewModels.Help
{
    public class HelpGroupsViewModel : MvxViewModel
    {
        private LabelViewModel header;
        private IconViewModel helpIconImage;
        /// <summary>
        /// Last value written by the setter; CurrentPage reads the paginator, not this field.
        /// </summary>
        private int currentPage;
        private MvxCommand previousButton;
        private MvxCommand nextButton;
        private ObservableCollection<HelpItemViewModel> helpItems;
        private ToolbarButtonViewModel prevButton;
        private ToolbarButtonViewModel nxtButton;

        public MvxCommand<int> EvaluateCurrentPage { get; set; }
        public MvxCommand<HelpItemViewModel> EvaluateCurrentPageCommand { get; set; }
        public PelnoDor BackgroundColor { get; set; } = SharedThemeManager.LightTheme.Background;

        public HelpGroupsViewModel()
        {
            this.HelpItems = new ObservableCollection<HelpItemViewModel>();
            this.CreateButtons();
            EvaluateCurrentPage = new MvxCommand<int>(SetCurrentPage);
            EvaluateCurrentPageCommand = new MvxCommand<HelpItemViewModel>(UpdateCurrentPage);
        }

        private void CreateButtons()
        {
            // The commands are assigned inline, so previousButton and nextButton are the same
            // instances the toolbar buttons execute, which EvaluateExecuteChanged relies on.
            prevButton= ButtonViewModelFactory.CreateToolbarButton("icon_arrow_left_circle_s", new StringsIds("HelpButtonPreviousLabel"),
                previousButton = new MvxCommand(ChangePrevious, CanChangePrevious), ColorStyles.Dark, Alignment.Left);

            nxtButton = ButtonViewModelFactory.CreateToolbarButton("icon_arrow_right_circle_s", new StringsIds("HelpButtonNextLabel"),
                nextButton = new MvxCommand(ChangeNext, CanChangeNext), ColorStyles.Dark, Alignment.Right);
        }

        public LabelViewModel Header
        {
            get => header;
            set
            {
                if (value != header)
                {
                    header = value;
                    RaisePropertyChanged(() => Header);
                }
            }
        }

        public int CurrentPage
        {
            get => FooterViewModel.PaginatorViewModel.CurrentPage;
            // The setter does no range check; the buttons stay within 0 to NumberOfSubSections
            // minus 1 only through CanChangePrevious and CanChangeNext.
            set
            {
                currentPage = value;
                FooterViewModel.PaginatorViewModel.CurrentPage = currentPage;
                this.RaisePropertyChanged(() => this.CurrentPage);
                this.EvaluateExecuteChanged();
            }
        }

        public FooterViewModel FooterViewModel { get; set; }

        public IconViewModel HelpIconImage
        {
            get => helpIconImage;
            set
            {
                if (value != helpIconImage)
                {
                    helpIconImage = value;
                    RaisePropertyChanged(() => HelpIconImage);
                }
            }
        }

        public int NumberOfSubSections
        {
            get
            {
                if (HelpItems == null)
                {
                    return 0;
                }

                return HelpItems.Count;
            }
        }

        public ObservableCollection<HelpItemViewModel> HelpItems
        {
            get => helpItems;

            set => SetProperty(ref helpItems, value);
        }

        public FooterViewModel CreateFooter(
            bool showFooterElementsForSinglePage = true)
        {
            this.FooterViewModel = FooterViewModelFactory.CreateFooter(
                ColorStyles.Dark);

            // Both operands are bools, so | evaluates both without short-circuiting. With the
            // default true, the buttons and paginator are always added; only an explicit false
            // with zero or one item leaves the footer bare. Example: 3 items and false gives 3 >
            // 1, so they are added.
            if (NumberOfSubSections > 1 | showFooterElementsForSinglePage)
            {
               this.FooterViewModel.ButtonList.Add(prevButton);
               // The paginator starts at page 0 regardless of the field's earlier value.
               this.FooterViewModel.AddPaginator(NumberOfSubSections
                   , currentPage: 0);
               this.FooterViewModel.ButtonList.Add(nxtButton);
               this.EvaluateExecuteChanged();
            }

            return FooterViewModel;
        }

        private void UpdateCurrentPage(HelpItemViewModel helpItemViewModel)
        {
            // A null list gives index 0; an item not in the list gives -1 and leaves the page
            // unchanged.
            int currentIndex = HelpItems?.IndexOf(helpItemViewModel) ?? 0;

            if (currentIndex < 0)
            {
                return;
            }

            this.CurrentPage = currentIndex;
        }

        private void SetCurrentPage(int page)
        {
            this.CurrentPage = page;
        }

        public void ChangePrevious()
        {
            CurrentPage--;
        }

        public void ChangeNext()
        {
            CurrentPage++;
        }

        public bool CanChangePrevious()
        {
            return CurrentPage > 0;
        }

        public bool CanChangeNext()
        {
            // Example: 3 items on page 2 gives 2 < 2, which is false, so next is disabled; with no
            // items the limit is -1 and next is never enabled.
            return CurrentPage < NumberOfSubSections -1;
        }

        public void EvaluateExecuteChanged()
        {
            this.previousButton.RaiseCanExecuteChanged();
            this.nextButton.RaiseCanExecuteChanged();

            // Enabled is set directly as well as raising CanExecuteChanged, so the toolbar
            // buttons' look follows the same checks.
            prevButton.Enabled= CanChangePrevious();
            nxtButton.Enabled= CanChangeNext();
        }
    }
}
