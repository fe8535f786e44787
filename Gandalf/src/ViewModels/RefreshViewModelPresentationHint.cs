/*
 * A presentation hint that carries the view model a presenter should refresh, with no bundle
 * attached.
 */
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels
{
    /// <summary>
    /// Will cause page model view to refresh
    /// </summary>
    /// <remarks>https://www.mvvmcross.com/documentation/messaging/presentation-hints</remarks>
    public class RefreshViewModelPresentationHint : MvxPresentationHint
    {
        /// <summary>
        /// The cast selects the MvxBundle-taking base constructor and passes no bundle.
        /// </summary>
        public RefreshViewModelPresentationHint(IMvxViewModel viewModelToRefresh) : base (null as MvxBundle)
        {
            ViewModelToRefresh = viewModelToRefresh;
        }

        public IMvxViewModel ViewModelToRefresh { get; private set;}
    }
}
