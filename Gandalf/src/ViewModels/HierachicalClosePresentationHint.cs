/*
 * Presentation hint that stores the view model to close; it passes a null bundle to
 * MvxPresentationHint.
 */
using MvvmCross.Base;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels
{
    public class HierachicalClosePresentationHint : MvxPresentationHint
    {
        public HierachicalClosePresentationHint(IMvxViewModel viewModelToClose) : base((MvxBundle)null)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; private set; }
    }
}
