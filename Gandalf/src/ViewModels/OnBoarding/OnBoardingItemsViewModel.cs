/*
 * Drives a five-page onboarding tour: it builds one HelpItemViewModel per topic with title, body
 * and video, and keeps the footer in step with the visible page. Paging arrives through the
 * Previous and Next toolbar commands or through the two Evaluate commands, one taking a page index
 * and one taking an item, and every route ends in the CurrentPage setter, which updates the
 * paginator and refreshes which arrows are enabled. On the last page the Next button is swapped
 * for a Got it button that runs CloseAction. CreateFooter must run before any paging, because
 * CurrentPage reads and writes the footer's paginator.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.Help;
using StringsIds = Gandalf.Classes.StringsIds;

namespace Gandalf.ViewModels.OnBoarding
{
    public class OnBoardingItemsViewModel : MvxViewModel
    {
        private LabelViewModel header;
        private IconViewModel onBoardingIconImage;
        /// <summary>
        /// Holds the page last written through CurrentPage; the page-change methods compare against
        /// it to tell when the tour is leaving the final page.
        /// </summary>
        private int currentPage;
        private ToolbarButtonViewModel prevButton;
        private ToolbarButtonViewModel nxtButton;
        private ToolbarButtonViewModel gotItButton;
        /// <summary>
        /// Kept so EvaluateExecuteChanged can make the arrow buttons re-query CanChangePrevious and
        /// CanChangeNext after each page change.
        /// </summary>
        private MvxCommand previousButton;
        private MvxCommand nextButton;

        public MvxCommand<int> EvaluateCurrentPage { get; set; }
        public MvxCommand<HelpItemViewModel> EvaluateCurrentPageCommand { get; set; }

        /// <summary>
        /// Assigned inside CreateButtons; it runs OnGotIt.
        /// </summary>
        private IMvxCommand GotItCommand { get; set; }
        public PelnoDor BackgroundColor { get; set; } = SharedThemeManager.LightTheme.Background;

        /// <summary>
        /// Read by AddOnBoardingItems during construction; field initializers run before the
        /// constructor body, so these styles are already set when the items are built.
        /// </summary>
        private FontStyle HeaderFonstyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft;
        private FontStyle TitleFonstyle = SharedThemeManager.LightTheme.FontStyles.Title;
        private FontStyle BodyFonstyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonInactive;

        public OnBoardingItemsViewModel()
        {
            // The collection must exist before AddOnBoardingItems fills it, and CreateButtons must
            // run before CreateFooter adds the arrow buttons.
            OnBoardingItems = new ObservableCollection<HelpItemViewModel>();
            AddOnBoardingItems();
            CreateButtons();

            EvaluateCurrentPage = new MvxCommand<int>(SetCurrentPage);
            EvaluateCurrentPageCommand = new MvxCommand<HelpItemViewModel>(UpdateCurrentPage);
        }

        private void CreateButtons()
        {
            prevButton = ButtonViewModelFactory.CreateToolbarButton(
                "icon_arrow_left_circle_s", new StringsIds("HelpButtonPreviousLabel"),
                previousButton = new MvxCommand(ChangePrevious, CanChangePrevious),
                ColorStyles.Dark, Alignment.Left);
            nxtButton = ButtonViewModelFactory.CreateToolbarButton(
                "icon_arrow_right_circle_s", new StringsIds("HelpButtonNextLabel"),
                nextButton = new MvxCommand(ChangeNext, CanChangeNext),
                ColorStyles.Dark, Alignment.Right);

            // This button is not placed in the footer here; it enters the footer only when a
            // page-change method swaps it in for the Next button.
            gotItButton = ButtonViewModelFactory.CreateToolbarButton(string.Empty,
                new StringsIds("NudgingTipConfirmButton"),
                GotItCommand = new MvxCommand(OnGotIt),
                ColorStyles.Dark, Alignment.Right);
        }

        public Action CloseAction { get; set; }

        private void AddOnBoardingItems()
        {
            // The order of these adds is the page order, so the last item added is the page that
            // shows Got it.
            OnBoardingItems.Add(new HelpItemViewModel
            {
                Body = new LabelViewModel
                {
                    Text = new StringsIds("HelpProgramsCardsText"),
                    FontStyle = BodyFonstyle
                },
                Title = new LabelViewModel
                {
                    Text = new StringsIds("MoreHelpSubmenuChangingProgramsLabel"),
                    FontStyle = TitleFonstyle
                },
                HelpVideo = new VideoViewModel
                {
                    VideoName = "help_program_change"
                }
            });
            OnBoardingItems.Add(new HelpItemViewModel
            {
                Body = new LabelViewModel
                {
                    Text = new StringsIds("HelpProgramsProgramOverviewText"),
                    FontStyle = BodyFonstyle
                },
                Title = new LabelViewModel
                {
                    Text = new StringsIds("ProgOverviewHeaderTitle"),
                    FontStyle = TitleFonstyle
                },
                HelpVideo = new VideoViewModel
                {
                    VideoName = "help_program_overview"
                }
            });
            OnBoardingItems.Add(new HelpItemViewModel
            {
                Body = new LabelViewModel
                {
                    Text = new StringsIds("HelpQuickButtonsQBText"),
                    FontStyle = BodyFonstyle
                },
                Title = new LabelViewModel
                {
                    Text = new StringsIds("HelpQuickButtonsQBTitle"),
                    FontStyle = TitleFonstyle
                },
                HelpVideo = new VideoViewModel
                {
                    VideoName = "help_quickbuttons"
                }
            });
            OnBoardingItems.Add(new HelpItemViewModel
            {
                Body = new LabelViewModel
                {
                    Text = new StringsIds("HelpSoundEnhancerIntroText"),
                    FontStyle = BodyFonstyle
                },
                Title = new LabelViewModel
                {
                    Text = new StringsIds("HomeButtonLabelFineTune"),
                    FontStyle = TitleFonstyle
                },
                HelpVideo = new VideoViewModel
                {
                    VideoName = "help_sound_enhancer"
                }
            });
            OnBoardingItems.Add(new HelpItemViewModel
            {
                Body = new LabelViewModel
                {
                    Text = new StringsIds("HelpVolumeControlsVolumeText"),
                    FontStyle = BodyFonstyle
                },
                Title = new LabelViewModel
                {
                    Text = new StringsIds("HelpChapterTitleVolumeControls"),
                    FontStyle = TitleFonstyle
                },
                HelpVideo = new VideoViewModel
                {
                    VideoName = "help_volume"
                }
            });
        }

        public LabelViewModel Header
        {
            get => header;
            set
            {
                if (value == header) return;

                header = value;
                RaisePropertyChanged(() => Header);
            }
        }

        /// <summary>
        /// CurrentPage is returned from the paginator.
        /// </summary>
        public int CurrentPage
        {
            // Reads the paginator rather than the backing field, so it reports whatever page the
            // paginator holds; FooterViewModel must be set before this is read.
            get => FooterViewModel.PaginatorViewModel.CurrentPage;
            set
            {
                // The field still holds the page being left until this line, which is why the
                // page-change methods check it before assigning; after notifying, the arrow
                // buttons' enabled states are refreshed.
                currentPage = value;
                FooterViewModel.PaginatorViewModel.CurrentPage = currentPage;
                RaisePropertyChanged(() => CurrentPage);
                EvaluateExecuteChanged();
            }
        }

        public FooterViewModel FooterViewModel { get; set; }

        public IconViewModel OnBoardingIconImage
        {
            get => onBoardingIconImage;
            set
            {
                if (value == onBoardingIconImage) return;

                onBoardingIconImage = value;
                RaisePropertyChanged(() => OnBoardingIconImage);
            }
        }

        public int NumberOfSubSections => OnBoardingItems.Count;

        public ObservableCollection<HelpItemViewModel> OnBoardingItems { get; set; }

        public FooterViewModel CreateFooter()
        {
            FooterViewModel = FooterViewModelFactory.CreateFooter(ColorStyles.Dark);

            FooterViewModel.ButtonList.Add(prevButton);
            // The paginator sits between the two arrows, sized to the item count (5) and starting
            // at page 0, which leaves Next as the right-hand button that can later be swapped.
            FooterViewModel.AddPaginator(NumberOfSubSections, 0);
            FooterViewModel.ButtonList.Add(nxtButton);

            return FooterViewModel;
        }

        /// <summary>
        /// Updates the current page of the paginator to the page of the given item
        /// </summary>
        private void UpdateCurrentPage(HelpItemViewModel onBoardingItemViewModel)
        {
            // An item not in the collection gives -1 and is ignored, leaving the page and buttons
            // unchanged.
            var page = OnBoardingItems.IndexOf(onBoardingItemViewModel);
            if (page < 0) return;

            // With 5 items, landing on page 4 shows "got it"; leaving page 4 for any earlier page
            // brings Next back.
            if (page == OnBoardingItems.Count - 1)
            {
                // Update the toolbar button
                FooterViewModel.ReplaceButton(nxtButton, gotItButton);
            }
            else if (currentPage == OnBoardingItems.Count - 1 && page < OnBoardingItems.Count - 1)
            {
                // Reset the toolbar button back
                FooterViewModel.ReplaceButton(gotItButton, nxtButton);
            }

            CurrentPage = page;
        }

        /// <summary>
        /// Applies the same button rule as UpdateCurrentPage but takes the index as given; with 5
        /// items, moving from page 4 to page 1 restores Next, while moving from page 2 to page 1
        /// changes nothing.
        /// </summary>
        private void SetCurrentPage(int page)
        {
            if (page == OnBoardingItems.Count - 1)
            {
                // Update the toolbar button
                FooterViewModel.ReplaceButton(nxtButton, gotItButton);
            }
            else if (currentPage == OnBoardingItems.Count - 1 && page < OnBoardingItems.Count - 1)
            {
                // Reset the toolbar button back
                FooterViewModel.ReplaceButton(gotItButton, nxtButton);
            }

            CurrentPage = page;
        }


        /// <summary>
        /// The navigation buttons
        /// </summary>
        public void ChangePrevious()
        {
            // The decrement reads the paginator page and writes it back through the setter. With 5
            // items, going from page 4 to page 3 leaves currentPage at 3, which equals Count - 2,
            // so Got it is swapped back to Next.
            CurrentPage--;
            if (currentPage == OnBoardingItems.Count - 2)
            {
                FooterViewModel.ReplaceButton(gotItButton, nxtButton);
            }
        }

        public void ChangeNext()
        {
            // With 5 items, Next from page 3 lands on page 4 (Count - 1) and Got it replaces Next;
            // CanChangeNext also disables the Next command on that last page.
            CurrentPage++;
            if (CurrentPage == OnBoardingItems.Count - 1)
            {
                FooterViewModel.ReplaceButton(nxtButton, gotItButton);
            }
        }

        public bool CanChangePrevious()
        {
            return CurrentPage > 0;
        }

        public bool CanChangeNext()
        {
            return CurrentPage < NumberOfSubSections - 1;
        }

        private void OnGotIt()
        {
            // CloseAction must be assigned before Got it is pressed; OnBoardingViewPagerViewModel
            // sets it to its CloseParentView.
            CloseAction.Invoke();
        }

        public void EvaluateExecuteChanged()
        {
            // Makes bound buttons re-ask CanChangePrevious and CanChangeNext; without this call
            // the arrows would keep the enabled state they had on the previous page.
            previousButton.RaiseCanExecuteChanged();
            nextButton.RaiseCanExecuteChanged();
        }
    }
}
