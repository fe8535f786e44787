// Stand-in for MvvmCross: the view dispatcher (the navigation service hands it requests and hints) and views.
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.ViewModels;

namespace MvvmCross.Views
{
    public interface IMvxViewDispatcher : IMvxMainThreadAsyncDispatcher, IMvxMainThreadDispatcher
    {
        Task<bool> ShowViewModel(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }

    public interface IMvxView
    {
        object DataContext { get; set; }
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxView<TViewModel> : IMvxView where TViewModel : IMvxViewModel
    {
        new TViewModel ViewModel { get; set; }
    }
}

namespace MvvmCross.Views
{
    /// <summary>
    /// The core view dispatcher: work runs inline on the calling thread, and requests and hints go
    /// to the presenter it was given (or else the IMvxViewPresenter registered in IoC).
    /// </summary>
    public class MvxViewDispatcher : MvxInlineMainThreadDispatcher, IMvxViewDispatcher
    {
        private readonly Presenters.IMvxViewPresenter _presenter;

        public MvxViewDispatcher(Presenters.IMvxViewPresenter presenter = null)
        {
            _presenter = presenter;
        }

        private Presenters.IMvxViewPresenter Presenter =>
            _presenter ?? (Mvx.IoCProvider.TryResolve(out Presenters.IMvxViewPresenter presenter) ? presenter : null);

        public Task<bool> ShowViewModel(MvxViewModelRequest request) => Presenter?.Show(request) ?? Task.FromResult(false);

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => Presenter?.ChangePresentation(hint) ?? Task.FromResult(false);
    }
}
