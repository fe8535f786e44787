/*
 * Drives the pages of a what's-new pager. The constructor turns each model item into a
 * HelpItemViewModel page and creates the previous, next and got-it toolbar buttons. CreateFooter
 * must run before any page change, because CurrentPage reads and writes the footer's paginator.
 * Page changes come from the two page commands or the arrow buttons. Each one swaps next for
 * got-it on reaching the last page and swaps back when leaving it, then re-evaluates which arrows
 * are enabled. Got-it calls CloseAction, which the host assigns.
 */
using System;
using System.Collections.ObjectModel;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Help;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.WhatsNew
{
    public class WhatsNewItemsViewModel : MvxViewModel
    {
        private LabelViewModel header;

        private IconViewModel whatsNewIconImage;

        /// <summary>
        /// Takes a page index, while EvaluateCurrentPageCommand takes a page item and looks up its
        /// index.
        /// </summary>
        private MvxCommand<int> evaluateCurrentPage;
        private MvxCommand<Help.HelpItemViewModel> evaluateCurrentPageCommand;
        private ToolbarButtonViewModel prevButton;
        private ToolbarButtonViewModel nxtButton;
        private ToolbarButtonViewModel gotItButton;
        /// <summary>
        /// Kept so EvaluateExecuteChanged can raise CanExecuteChanged on the arrow commands.
        /// </summary>
        private MvxCommand previousButton;
        private MvxCommand nextButton;
        private readonly WhatsNewModel WhatsNewModel;

        public MvxCommand<int> EvaluateCurrentPage { get => evaluateCurrentPage; set => evaluateCurrentPage = value; }
        public MvxCommand<Help.HelpItemViewModel> EvaluateCurrentPageCommand { get => evaluateCurrentPageCommand; set => evaluateCurrentPageCommand = value; }

        private IMvxCommand GotItCommand { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so AddWhatsNewItems already sees
        /// these font styles.
        /// </summary>
        private FontStyle HeaderFonstyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft;
        private FontStyle TitleFonstyle = SharedThemeManager.LightTheme.FontStyles.Title;
        private FontStyle BodyFonstyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonInactive;

        public PelnoDor BackgroundColor { get; set; } = SharedThemeManager.LightTheme.Background;

        public WhatsNewItemsViewModel(WhatsNewModel whatsNewModel) 
        {
            WhatsNewModel = whatsNewModel;
            // The collection must exist before AddWhatsNewItems fills it.
            WhatsNewItems = new ObservableCollection<HelpItemViewModel>();
            AddWhatsNewItems();

            // CreateButtons has to run before any EvaluateExecuteChanged call, because that method
            // dereferences the buttons and commands created here.
            CreateButtons();
            EvaluateCurrentPage = new MvxCommand<int>(SetCurrentPage);
            EvaluateCurrentPageCommand = new MvxCommand<Help.HelpItemViewModel>(UpdateCurrentPage);
        }

        private void CreateButtons()
        {
            // The assignment expression inside the call stores the command in previousButton while
            // also passing it to the factory.
            prevButton = ViewModels.Common.Factories.ButtonViewModelFactory.CreateToolbarButton("icon_arrow_left_circle_s", new StringsIds("HelpButtonPreviousLabel"),
               previousButton = new MvxCommand(ChangePrevious, CanChangePrevious),
               ColorStyles.Dark,
               Alignment.Left
               );

            nxtButton = ViewModels.Common.Factories.ButtonViewModelFactory.CreateToolbarButton("icon_arrow_right_circle_s", new StringsIds("HelpButtonNextLabel"),
              nextButton = new MvxCommand(ChangeNext, CanChangeNext),
              ColorStyles.Dark,
              Alignment.Right
              );


            gotItButton = Common.Factories.ButtonViewModelFactory.CreateToolbarButton(
                "",
                new StringsIds("NudgingTipConfirmButton"),
                GotItCommand = new MvxCommand(OnGotIt),
               ColorStyles.Dark,
               Alignment.Right);
        }

        /// <summary>
        /// It is invoked without a null check, so it must be assigned before got-it is tapped.
        /// </summary>
        public Action CloseAction { get; set; }

        private void AddWhatsNewItems()
        {
            // One page per model item, in model order.
            foreach (var item in WhatsNewModel.WhatsNewItems)
            {
                WhatsNewItems.Add(new Help.HelpItemViewModel
                {
                    Body = new LabelViewModel
                    {
                        Text = new StringsIds(item.BodyResourceKey),
                        FontStyle = BodyFonstyle
                    },
                    Title = new LabelViewModel
                    {
                        Text = new StringsIds(item.HeaderResourceKey),
                        FontStyle = TitleFonstyle
                    },
                    HelpImage = new IconViewModel
                    {
                        IconName = item.Image,
                        NormalColor = PelnoDor.Empty
                    },
                    HelpVideo = new VideoViewModel
                    {
                        VideoName = item.Movie
                    }
                });
            }
        }

        public LabelViewModel Header
        {
            get { return header; }
            set 
            {
                // Compares references and only raises the change when a different object is
                // assigned.
                if (value != header)
                {
                    header = value; 
                    RaisePropertyChanged(() => Header);
                }
                
            }
        }

        /// <summary>
        /// Holds the page last written through the setter. The handlers read it before overwriting,
        /// to tell whether the user is leaving the last page.
        /// </summary>
        private int currentPage;

        public int CurrentPage
        {
            get
            {
                // Reads the paginator, so FooterViewModel must already exist; before CreateFooter
                // this throws a NullReferenceException.
                return FooterViewModel.PaginatorViewModel.CurrentPage;
            }
            set
            {
                // No range check is made here; range limits come only from the CanChange methods
                // disabling the arrows.
                currentPage = value;
                FooterViewModel.PaginatorViewModel.CurrentPage = currentPage;
                RaisePropertyChanged(() => CurrentPage);
                EvaluateExecuteChanged();
            }
        }

        public FooterViewModel FooterViewModel { get; set; }

        public IconViewModel WhatsNewIconImage
        {
            get { return whatsNewIconImage; }
            set { 
                if (value != whatsNewIconImage)
                {
                    whatsNewIconImage = value; 
                    RaisePropertyChanged(() => WhatsNewIconImage);
                }
            }
        }

        public int NumberOfSubSections { get { return WhatsNewItems.Count; } }

        public ObservableCollection<HelpItemViewModel> WhatsNewItems { get; set; }


        public FooterViewModel CreateFooter()
        {
            FooterViewModel = ViewModels.Common.Factories.FooterViewModelFactory.CreateFooter(ColorStyles.Dark);
            FooterViewModel.ButtonList.Add(prevButton);
            // The paginator starts at page 0, matching the default of currentPage.
            FooterViewModel.AddPaginator(NumberOfSubSections, 0);
            // With exactly one page, the first page is also the last, so got-it replaces next from
            // the start. With zero or several pages, next is added; at zero pages CanChangeNext is
            // 0 < -1, which is false.
            FooterViewModel.ButtonList.Add(NumberOfSubSections == 1 ? gotItButton : nxtButton);

            EvaluateExecuteChanged();

            return FooterViewModel;
        }

        private void UpdateCurrentPage(Help.HelpItemViewModel whatsnewItemViewModel)
        {
            int index = WhatsNewItems.IndexOf(whatsnewItemViewModel);
            // Items not found in WhatsNewItems give -1 and are ignored.
            if (index < 0) return;

            // With 3 pages, selecting index 2 swaps next for got-it. Going from page 2 to page 0
            // takes the else branch, because currentPage still holds 2.
            if (index == WhatsNewItems.Count - 1)
            {
                FooterViewModel.ReplaceButton(nxtButton, gotItButton);
            }
            else if (currentPage == WhatsNewItems.Count - 1)
            {
                //Only replace when coming from last page
                FooterViewModel.ReplaceButton(gotItButton, nxtButton);
            }
            // The setter runs after the swap check, because that check depends on the old
            // currentPage.
            CurrentPage = index;
        }

        private void SetCurrentPage(int page)
        {
            // Same swap rules as UpdateCurrentPage, but applied to a page number given directly.
            if (page == WhatsNewItems.Count - 1)
            {
                FooterViewModel.ReplaceButton(nxtButton, gotItButton);
            }
            else if (currentPage == WhatsNewItems.Count - 1)
            {
                //Only replace when coming from last page
                FooterViewModel.ReplaceButton(gotItButton, nxtButton);
            }
            CurrentPage = page;
        }

        public void ChangePrevious()
        {
            // The getter reads the paginator, and the setter writes back one less.
            CurrentPage--;
            // Decrementing lands on Count - 2 only when leaving the last page; for example, with 3
            // pages, going 2 → 1 restores the next button.
            if (currentPage == WhatsNewItems.Count - 2)
            {
                FooterViewModel.ReplaceButton(gotItButton, nxtButton);
            }
        }

        public void ChangeNext()
        {
            CurrentPage++;
            // With 3 pages, moving 1 → 2 reaches the last page and shows got-it.
            if (CurrentPage == WhatsNewItems.Count - 1)
            {
                FooterViewModel.ReplaceButton(nxtButton, gotItButton);
            }
        }

        public bool CanChangePrevious()
        {
            return CurrentPage > 0;
        }

        public bool CanGotIt()
        {
            return true;
        }

        public bool CanChangeNext()
        {
            return CurrentPage < NumberOfSubSections - 1;
        }

        private void OnGotIt()
        {
            CloseAction();
        }

        public void EvaluateExecuteChanged()
        {
            // Both the command state and the toolbar buttons' own Enabled flags are refreshed, so
            // each stays in step with the current page.
            previousButton.RaiseCanExecuteChanged();
            nextButton.RaiseCanExecuteChanged();
            prevButton.Enabled = CanChangePrevious();
            nxtButton.Enabled = CanChangeNext();
        }

    }
}
