/*
 * Header bar with a title label, demo-mode state and a list of toolbar buttons, built up through
 * fluent Add methods that return the header. Close and back buttons get fixed icons, alignments
 * and ButtonType values. They either run a caller's action or close a given view model through the
 * navigation service resolved at construction. SetupColors copies the page style, then pushes the
 * header's ColorStyle onto every button and the title.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using MvvmCross;
using MvvmCross.Commands;

using Gandalf.Classes;
using Gandalf.ViewModels.Common.Factories;

using MvvmCross.ViewModels;
using MvvmCross.Navigation;

namespace Gandalf.ViewModels.Common
{
    public class HeaderViewModel : BaseBarViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private ObservableCollection<ToolbarButtonViewModel> _buttonList;

        public ObservableCollection<ToolbarButtonViewModel> ButtonList
        {
            get => _buttonList;
            private set => SetProperty(ref _buttonList, value);
        }
        /// <summary>
        /// Computed on each read from ButtonList through FindHeaderCloseButton.
        /// </summary>
        public ToolbarButtonViewModel CancelButton
        {
            get => FindHeaderCloseButton();
            set { }
        }

        public LabelViewModel Title { get; set; }

        public DemoModeViewModel DemoModeViewModel { get; set; }

        public HeaderViewModel()
        {
            // Resolved from the IoC container here, so constructing a header requires the
            // navigation service to be registered.
            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            Title = new HeaderLabelViewModel();
            ButtonList = new ObservableCollection<ToolbarButtonViewModel>();
            DemoModeViewModel = new DemoModeViewModel();
        }

        /// <summary>
        /// The button gets no icon and the header's current ColorStyle; SetupColors restyles it if
        /// the style changes later.
        /// </summary>
        public HeaderViewModel AddButton(StringsIds title, IMvxCommand clickCommand, Alignment alignment)
        {
            if (ButtonList == null)
                ButtonList = new ObservableCollection<ToolbarButtonViewModel>();

            ButtonList.Add(ButtonViewModelFactory.CreateToolbarButton(string.Empty, title, clickCommand, ColorStyle, alignment));
            return this;
        }

        public HeaderViewModel AddCloseButton(IMvxViewModel viewModelToClose)
        {
            // The close runs when the button's command executes; it is awaited inside the action,
            // so AddCloseButton itself returns at once.
            AddCloseButton(new Action(async () => await _navigationService.Close(viewModelToClose)));
            return this;
        }

        public HeaderViewModel AddCloseButton(Action closeAction)
        {
            if (ButtonList == null)
                ButtonList = new ObservableCollection<ToolbarButtonViewModel>();

            var command = new MvxCommand(closeAction);
            // Right-aligned and typed Cancel, which is the type FindHeaderCloseButton looks for;
            // the title is an empty StringsIds.
            var toolbarInfo = ButtonViewModelFactory.CreateToolbarButton("icon_close_m", new StringsIds(), command, ColorStyle, Alignment.Right);
            toolbarInfo.ButtonType = ToolbarButtonType.Cancel;
            toolbarInfo.Icon.NormalColor = toolbarInfo.Icon.NormalColor; 

            ButtonList.Add(toolbarInfo);
            return this;
        }


        public HeaderViewModel AddBackButton(IMvxViewModel viewModelToClose)
        {
            AddBackButton(new Action(async () => await _navigationService.Close(viewModelToClose)));
            return this;
        }

        public HeaderViewModel AddBackButton(Action backButtonAction)
        {
            if (ButtonList == null)
                ButtonList = new ObservableCollection<ToolbarButtonViewModel>();

            var command = new MvxCommand(backButtonAction);
            // Left-aligned and typed Navigation, so it is never returned as CancelButton.
            var toolbarInfo = ButtonViewModelFactory.CreateToolbarButton("icon_arrow_back_m", new StringsIds(), command, ColorStyle, Alignment.Left);
            toolbarInfo.ButtonType = ToolbarButtonType.Navigation;
            toolbarInfo.Icon.NormalColor = toolbarInfo.Icon.NormalColor;

            ButtonList.Add(toolbarInfo);
            return this;
        }
        internal override void SetupColors()
        {
            base.SetupColors();

            // Buttons added before a style change are brought up to date here.
            foreach (ToolbarButtonViewModel button in ButtonList)
            {
                button.ColorStyle = ColorStyle;
            }

            Title.ColorStyle = ColorStyle;
        }

        public ToolbarButtonViewModel FindHeaderCloseButton()
        {
            // Returns the first Cancel button in list order, or null when none has been added.
            return ButtonList.FirstOrDefault(x => x.ButtonType == ToolbarButtonType.Cancel);
        }
    }
}
