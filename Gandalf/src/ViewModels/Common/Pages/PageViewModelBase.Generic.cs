/*
 * Adds MvvmCross typed-parameter support to the page base. Prepare does nothing unless a subclass
 * overrides it to take the navigation parameter.
 */
namespace Gandalf.ViewModels.Common.Pages
{
    public abstract class PageViewModelBase<T> : PageViewModelBase
        , MvvmCross.ViewModels.IMvxViewModel<T>
    {
        protected PageViewModelBase(MvvmCross.Navigation.IMvxNavigationService navigationService)
            : base(navigationService)
        {
        }

        public virtual void Prepare(T parameter)
        {
        }
    }
}
