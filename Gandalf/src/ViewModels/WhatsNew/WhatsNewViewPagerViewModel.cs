/*
 * Hosts the what's-new pager and its header. The constructor builds a header whose close button,
 * like CloseViewCommand, calls CloseParentView. Init must run before WhatsNewItems or FooterVM is
 * used. It calls the use case once, builds the page view model and its footer, and sets
 * CloseAction so got-it closes the view too. Every close path reports true through OnCompletion
 * before closing.
 */
using System;

using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Gandalf.Classes;
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;

namespace Gandalf.ViewModels.WhatsNew
{
    public class WhatsNewViewPagerViewModel : MvxViewModel, IRuleCompletion<bool>
    {
        private readonly IGetWhatsNewUseCase GetWhatsNewUseCase;

        public HeaderViewModel HeaderVM { get; private set; }

        public event EventHandler<bool> OnCompletion;

        public FrameBackground Background { get; } = new FrameBackground();

        private readonly IMvxNavigationService _navigationService;
        public WhatsNewViewPagerViewModel(IGetWhatsNewUseCase getWhatsNewUseCase, IMvxNavigationService navigationService)
        {
            GetWhatsNewUseCase = getWhatsNewUseCase;
            _navigationService = navigationService;
            HeaderVM = HeaderViewModelFactory.CreateHeader(new StringsIds("MoreHelpSubmenuWhatsNewLabel"), ColorStyles.Dark);
            HeaderVM.AddCloseButton(CloseParentView);
            CloseViewCommand = new MvxCommand(CloseParentView);
        }

        public void Init()
        {
            WhatsNewItems = new WhatsNewItemsViewModel(GetWhatsNewUseCase.Execute());
            // CreateFooter already stores the footer on WhatsNewItems; this assignment stores that
            // same object again.
            WhatsNewItems.FooterViewModel = WhatsNewItems.CreateFooter();
            WhatsNewItems.CloseAction = CloseParentView;
        }

        public WhatsNewItemsViewModel WhatsNewItems { get; set; }

        public IMvxCommand CloseViewCommand { get; private set; }

        /// <summary>
        /// Dereferences WhatsNewItems, so reading it before Init throws.
        /// </summary>
        public FooterViewModel FooterVM { get { return WhatsNewItems.FooterViewModel; } }
        /// <summary>
        /// async void: OnCompletion fires synchronously before the close is awaited.
        /// </summary>
        private async void CloseParentView()
        {
            OnCompletion?.Invoke(this, true);
            await _navigationService.Close(this);
        }
    }
}
