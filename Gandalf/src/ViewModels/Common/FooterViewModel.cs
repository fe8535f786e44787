/*
 * Footer bar that holds toolbar buttons and an optional paginator, with fluent Add methods that
 * return either the footer or the new button. A CollectionChanged handler attached in the
 * constructor gives each singly added button the footer's ColorStyle, so buttons built without a
 * style still match the bar. AddButtonNoColorStyle detaches that handler around its Add.
 * ReplaceButton produces a Replace event that the handler ignores. In both cases the button keeps
 * its own style. The handler is attached only to the collection created here; a collection later
 * assigned through ButtonList has none.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using MvvmCross.Commands;
using Gandalf.Classes;
using Gandalf.ViewModels.Common.Factories;

namespace Gandalf.ViewModels.Common
{
    public class FooterViewModel : BaseBarViewModel
    {
        private ObservableCollection<ToolbarButtonViewModel> _buttonList = new ObservableCollection<ToolbarButtonViewModel>();
        private PaginatorViewModel _paginatorViewModel;

        public ObservableCollection<ToolbarButtonViewModel> ButtonList
        {
            get => _buttonList;
            set => SetProperty(ref _buttonList, value);
        }

        public PaginatorViewModel PaginatorViewModel
        {
            get => _paginatorViewModel;
            set => SetProperty(ref _paginatorViewModel, value);
        }

        public FooterViewModel()
        {
            ButtonList.CollectionChanged += UpdateToolBarButtons;
        }

        /// <summary>
        /// The first call creates the paginator with the Dark style. Later calls reuse it, setting
        /// the total pages before the current page. Both default to 0.
        /// </summary>
        public FooterViewModel AddPaginator(int totalPages = 0, int currentPage = 0)
        {
            if (PaginatorViewModel == null)
            {
                PaginatorViewModel = new PaginatorViewModel(totalPages, currentPage, ColorStyles.Dark);
            }
            else
            {
                PaginatorViewModel.SetTotalPages(totalPages);
                PaginatorViewModel.CurrentPage = currentPage;
            }

            return this;
        }

        public ButtonViewModel AddButton(string iconName, StringsIds title, IMvxCommand clickCommand, Alignment alignemnt = Alignment.Default)
        {
            // The factory already applies ColorStyle, and the CollectionChanged handler sets the
            // same value again on Add.
            var button = ButtonViewModelFactory.CreateToolbarButton(iconName, title, clickCommand, ColorStyle, alignemnt);
            ButtonList.Add(button);
            return button;
        }

        public FooterViewModel AddButton(ToolbarButtonViewModel toolbarButton)
        {
            // The style is set here as well as by the handler, so it applies even if the handler
            // has been detached.
            toolbarButton.ColorStyle = ColorStyle;
            ButtonList.Add(toolbarButton);
            return this;
        }

        /// <summary>
        /// The CollectionChanged handler is detached during the Add, so this overload keeps a
        /// button's own style.
        /// </summary>
        public FooterViewModel AddButtonNoColorStyle(ToolbarButtonViewModel toolbarButton)
        {
            ButtonList.CollectionChanged -= UpdateToolBarButtons;
            ButtonList.Add(toolbarButton);
            ButtonList.CollectionChanged += UpdateToolBarButtons;
            return this;
        }

        public FooterViewModel AddBoldButton(string iconName, StringsIds title, IMvxCommand clickCommand, Alignment horizontalAlignment = Alignment.Default, Alignment iconHorizontalAlignment = Alignment.Left)
        {
            // The bold look comes from the light theme's toolbar action font; ColorStyle is left
            // for the CollectionChanged handler to apply on Add.
            var button = new ToolbarButtonViewModel()
            {
                ButtonType = ToolbarButtonType.Standard,
                Click = clickCommand,
                HorizontalAlignment = horizontalAlignment,
                Label = new LabelViewModel()
                {
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveRight,
                    Text = title
                },
                Icon = new IconViewModel()
                {
                    IconName = iconName
                },
                IconHorizontalAlignment = iconHorizontalAlignment
            };
            ButtonList.Add(button);
            return this;
        }

        public FooterViewModel ReplaceButton(ToolbarButtonViewModel toReplace, ToolbarButtonViewModel toInsert)
        {
            // Nothing happens when toReplace is absent or toInsert is already present, which keeps
            // duplicates out of the list. Example: replacing B with C in [A, B] gives [A, C], with
            // C at B's index.
            if (ButtonList.Contains(toReplace) && !ButtonList.Contains(toInsert))
            {
                var r = ButtonList.IndexOf(toReplace);
                ButtonList[r] = toInsert;
            }
            return this;
        }

        private void UpdateToolBarButtons(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Only single-item adds are handled; multi-item adds, removes, replaces and resets
            // pass through without restyling.
            if (args.Action == NotifyCollectionChangedAction.Add && args.NewItems.Count == 1 && args.NewItems[0] is ToolbarButtonViewModel)
            {
                var buttonViewModel = (ToolbarButtonViewModel)args.NewItems[0];

                buttonViewModel.ColorStyle = ColorStyle;

                if (!_buttonList.Contains(buttonViewModel))
                {
                    RaisePropertyChanged(() => ButtonList);
                }
            }
        }
    }
}
