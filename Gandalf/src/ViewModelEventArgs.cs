/*
 * Carries a view model and a type. The one-argument constructor uses the view model's runtime
 * type, so it needs a non-null view model.
 */
using System;
using MvvmCross.ViewModels;

namespace Gandalf
{
	public class ViewModelEventArgs
	{
		public readonly Type ViewModelType;
		public readonly IMvxViewModel ViewModel;

		public ViewModelEventArgs(IMvxViewModel viewModel) : this(viewModel.GetType(), viewModel)
		{
		}

		public ViewModelEventArgs(Type viewModelType, IMvxViewModel viewModel)
		{
			ViewModelType = viewModelType;
			ViewModel = viewModel;
		}
	}
}
