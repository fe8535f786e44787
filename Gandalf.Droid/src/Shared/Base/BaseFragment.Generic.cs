/*
 * Gives BaseFragment subclasses a ViewModel typed as TViewModel by casting the untyped base view
 * model on read and storing writes unchanged.
 */
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Shared.Base
{
	public abstract class BaseFragment<TViewModel>: BaseFragment
		where TViewModel: class, IMvxViewModel
	{
		protected BaseFragment() {}

		public new TViewModel ViewModel
		{
			get { return (TViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}
	}
}
