using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Gandalf.Classes.Navigation
{
    /// <summary>
    /// Navigates through the navigation service and waits until the shown view model has closed.
    /// </summary>
    public class NavigationManager : INavigationManager
    {
        private readonly IGNPresenter _presenter;

        public NavigationManager(IGNPresenter presenter)
        {
            _presenter = presenter;
        }

        public Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter parameter)
            where TViewModel : IMvxViewModel<TParameter, TResult>
            => Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel, TParameter, TResult>(parameter);
    }
}
