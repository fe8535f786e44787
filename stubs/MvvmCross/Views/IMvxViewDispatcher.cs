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
