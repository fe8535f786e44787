// Stand-in for MvvmCross: the navigation service's event arguments.
using System;
using System.ComponentModel;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation.EventArguments
{
    public enum NavigationMode
    {
        None,
        Show,
        Close,
        ChangePresentation
    }

    public interface IMvxNavigateEventArgs
    {
        IMvxViewModel ViewModel { get; }
        NavigationMode Mode { get; }
        bool Cancel { get; set; }
    }

    public class MvxNavigateEventArgs : CancelEventArgs, IMvxNavigateEventArgs
    {
        public MvxNavigateEventArgs(IMvxViewModel viewModel, NavigationMode mode)
        {
            ViewModel = viewModel;
            Mode = mode;
        }

        public IMvxViewModel ViewModel { get; }

        public NavigationMode Mode { get; }
    }

    public class ChangePresentationEventArgs : EventArgs
    {
        public ChangePresentationEventArgs(MvxPresentationHint hint)
        {
            Hint = hint;
        }

        public MvxPresentationHint Hint { get; }

        public bool? Result { get; set; }
    }
}
