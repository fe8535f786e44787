using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels
{
    /// <summary>
    /// Tells the user how the assistant reaches the hearing instruments; closed by the user.
    /// </summary>
    public class AssistantConnectivityViewModel : MvxViewModel
    {
        public AssistantConnectivityViewModel(IMvxNavigationService navigationService)
        {
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public IMvxAsyncCommand CloseCommand { get; }
    }
}
