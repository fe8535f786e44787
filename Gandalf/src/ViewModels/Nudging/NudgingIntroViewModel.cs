/*
 * Nudging intro page whose behaviour comes entirely from AbstractNudgingIntroViewModel; it only
 * forwards the navigation service.
 */
using MvvmCross.Navigation;

namespace Gandalf.ViewModels.Nudging
{
    public class NudgingIntroViewModel : AbstractNudgingIntroViewModel
    {
        public NudgingIntroViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }
    }
}
