/*
 * Reports show, close and refresh requests as events carrying view model arguments, and takes back
 * and next presses through the Droid methods.
 */
using System;
using MvvmCross.ViewModels;

namespace Gandalf
{
    public interface IGNViewDispatcher
    {
        event EventHandler<ViewModelEventArgs> ShowViewModelCalled;

        event EventHandler<ViewModelEventArgs> CloseCalled;
        event EventHandler<ViewModelEventArgs> RefreshViewModelCalled;

        void OnDroidBackPressed(IMvxViewModel viewModel, Type viewModelType = null);

        void OnDroidNextPressed(IMvxViewModel viewModel, Type viewModelType = null);
    }
}
