/*
 * Gives BaseSlideInOutFragment subclasses a ViewModel typed as TViewModel by casting the base view
 * model on read and storing writes unchanged.
 */
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Shared.Base
{
	public abstract class BaseSlideInOutFragment<TViewModel>: BaseSlideInOutFragment
		where TViewModel: class, IMvxViewModel
	{
		public new TViewModel ViewModel
		{
			get { return (TViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected BaseSlideInOutFragment() {}
	}
}
