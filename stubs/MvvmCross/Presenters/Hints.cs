// Stand-in for MvvmCross: the built-in presentation hints.
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters.Hints
{
    /// <summary>Asks the presenter to close the view of one view model.</summary>
    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; }
    }

    /// <summary>Asks the presenter to pop its back stack.</summary>
    public class MvxPopPresentationHint : MvxPresentationHint
    {
        public MvxPopPresentationHint(System.Type viewModelToPopTo = null, bool animated = true)
        {
            ViewModelToPopTo = viewModelToPopTo;
            Animated = animated;
        }

        public System.Type ViewModelToPopTo { get; }
        public bool Animated { get; }
    }
}
