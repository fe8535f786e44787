using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Cross.Presenter
{
    /// <summary>
    /// Handler that takes over show and close requests from the presenter.
    /// </summary>
    public interface IMvxSubpresenterHandler
    {
        /// <summary>
        /// Presenter this handler works for; settable so the presenter can attach itself.
        /// </summary>
        DroidPresenter Presenter { get; set; }

        /// <summary>
        /// Reports whether this handler takes the show request.
        /// </summary>
        Task<bool> CanHandleShowRequest(MvxViewModelRequest request);

        Task<bool> HandleShow(MvxViewModelRequest request);

        Task<bool> CanHandleCloseRequest(IMvxViewModel viewModel);

        /// <summary>
        /// Returns whether the close was handled.
        /// </summary>
        Task<bool> HandleClose(IMvxViewModel viewModel);
    }
}
