/*
 * Event data for a view being shown. The one-argument constructor takes the view model's runtime
 * type, or null when the view model is null.
 */
using System;
using MvvmCross.ViewModels;

namespace Gandalf
{
	public class ViewShowingEventArgs : EventArgs
	{
		public Type ViewType { get; }
		public IMvxViewModel ViewModel { get; }

		public ViewShowingEventArgs(IMvxViewModel viewModel)
			: this(viewModel?.GetType(), viewModel)
		{
		}

		public ViewShowingEventArgs(Type viewType, IMvxViewModel viewModel)
		{
			ViewType = viewType;
			ViewModel = viewModel;
		}
	}
}
