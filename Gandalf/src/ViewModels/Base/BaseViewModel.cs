/*
 * Base for view models that require a navigation service at construction and read the current
 * theme's brand color once, which subclasses may replace through the protected setter. The generic
 * variant makes Prepare abstract, so every parameterized subclass must handle its parameter.
 */
namespace Gandalf.ViewModels.Base
{
    using System;
    using MvvmCross.Navigation;
    using MvvmCross.ViewModels;

    public class BaseViewModel : MvxViewModel
    {

        public PelnoDor BrandColor { get; protected set; }

        public IMvxNavigationService NavigationService { get; }

        protected BaseViewModel(IMvxNavigationService navigationService)
        {
            NavigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            BrandColor =  SharedThemeManager.Theme.Brand;
        }
    }

    public abstract class BaseViewModel<TParameter> : BaseViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);

        protected BaseViewModel(IMvxNavigationService navigationService): base(navigationService)
        {
        }
    }
}
