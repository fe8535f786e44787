/*
 * Hosts the onboarding tour in a page with a header close button and reports the outcome through
 * OnCompletion: false when the tour is closed by the close command, true when Got it finishes it.
 * Init must run before FooterVM is read, since Init creates the items view model, wires Got it to
 * CloseParentView and builds the footer.
 */
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Gandalf.Classes;
using Gandalf.Managers.StartupManager.Rules;

namespace Gandalf.ViewModels.OnBoarding;

public class OnBoardingViewPagerViewModel : MvxViewModel, IRuleCompletion<bool>
{
    public FrameBackground Background { get; } = new FrameBackground();

    public event System.EventHandler<bool> OnCompletion;

    public OnBoardingViewPagerViewModel(IMvxNavigationService navigationService)
    {
        _navigationService = navigationService;

        CloseViewCommand = new MvxCommand(async () =>
        {
            OnCompletion?.Invoke(this, false);
            await _navigationService.Close(this);
        });

        HeaderVM = HeaderViewModelFactory.CreateHeader(new StringsIds("HelpOnboardingTourTitle"), ColorStyles.Dark);
        HeaderVM.AddCloseButton(this);
    }

    public void Init()
    {
        OnBoardingItems = new OnBoardingItemsViewModel { CloseAction = (CloseParentView)};
        // The footer is stored back on the items view model because its paging reads and writes
        // the paginator through FooterViewModel.
        OnBoardingItems.FooterViewModel = OnBoardingItems.CreateFooter();
    }

    public IMvxCommand CloseViewCommand { get; private set; }

    public OnBoardingItemsViewModel OnBoardingItems { get; set; }
    private readonly IMvxNavigationService _navigationService;
    public FooterViewModel FooterVM => OnBoardingItems.FooterViewModel;

    public async void CloseParentView()
    {
        OnCompletion?.Invoke(this, true);
        await _navigationService.Close(this);
    }
    public HeaderViewModel HeaderVM { get; private set; }
}
