/*
 * Restart intro page whose behaviour comes entirely from AbstractNudgingIntroViewModel; it only
 * forwards the navigation service.
 */
using MvvmCross.Navigation;

namespace Gandalf.ViewModels.Nudging
{
    public class NudgingRestartIntroViewModel : AbstractNudgingIntroViewModel
    {
        public NudgingRestartIntroViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }
    }
}
