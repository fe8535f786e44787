// Stand-in for MvvmCross: the navigation service (builds view models through IoC, runs their lifecycle, hands requests to the view dispatcher).
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Navigation
{
    public delegate void BeforeNavigateEventHandler(object sender, IMvxNavigateEventArgs e);
    public delegate void AfterNavigateEventHandler(object sender, IMvxNavigateEventArgs e);
    public delegate void BeforeCloseEventHandler(object sender, IMvxNavigateEventArgs e);
    public delegate void AfterCloseEventHandler(object sender, IMvxNavigateEventArgs e);
    public delegate void BeforeChangePresentationEventHandler(object sender, ChangePresentationEventArgs e);
    public delegate void AfterChangePresentationEventHandler(object sender, ChangePresentationEventArgs e);

    public interface IMvxNavigationService
    {
        event BeforeNavigateEventHandler WillNavigate;
        event AfterNavigateEventHandler DidNavigate;
        event BeforeCloseEventHandler WillClose;
        event AfterCloseEventHandler DidClose;
        event BeforeChangePresentationEventHandler WillChangePresentation;
        event AfterChangePresentationEventHandler DidChangePresentation;

        Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>;
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>;

        Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<bool> CanNavigate(Type viewModelType);

        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default);

        Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Navigate: raises WillNavigate (a handler may cancel), builds the view model through the
    /// loader (IoC construction, Init, Start, Prepare, Initialize started), hands an
    /// MvxViewModelInstanceRequest carrying it to the view dispatcher, awaits Initialize, then
    /// raises DidNavigate. A navigation with a result completes when Close(viewModel, result) runs.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxViewModelLoader _viewModelLoader;
        private IMvxViewDispatcher _viewDispatcher;
        private readonly IMvxIoCProvider _iocProvider;

        public MvxNavigationService(IMvxViewModelLoader viewModelLoader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider iocProvider)
        {
            _viewModelLoader = viewModelLoader;
            _viewDispatcher = viewDispatcher;
            _iocProvider = iocProvider;
        }

        public event BeforeNavigateEventHandler WillNavigate;
        public event AfterNavigateEventHandler DidNavigate;
        public event BeforeCloseEventHandler WillClose;
        public event AfterCloseEventHandler DidClose;
        public event BeforeChangePresentationEventHandler WillChangePresentation;
        public event AfterChangePresentationEventHandler DidChangePresentation;

        private IMvxIoCProvider IoC => _iocProvider ?? Mvx.IoCProvider;

        private IMvxViewModelLoader ViewModelLoader => _viewModelLoader ?? (IoC.TryResolve(out IMvxViewModelLoader loader) ? loader : new MvxViewModelLoader(IoC));

        /// <summary>The dispatcher given at construction, else the one registered in IoC.</summary>
        protected IMvxViewDispatcher ViewDispatcher
        {
            get
            {
                if (_viewDispatcher == null && IoC.TryResolve(out IMvxViewDispatcher dispatcher))
                    _viewDispatcher = dispatcher;
                return _viewDispatcher ?? throw new InvalidOperationException("No IMvxViewDispatcher is registered");
            }
        }

        public Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = new MvxViewModelRequest(viewModelType, null, presentationBundle);
            return Navigate(request, ViewModelLoader.LoadViewModel(request, null), cancellationToken);
        }

        public Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = new MvxViewModelRequest(viewModelType, null, presentationBundle);
            return Navigate(request, ViewModelLoader.LoadViewModel(request, param, null), cancellationToken);
        }

        public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel =>
            Navigate(typeof(TViewModel), presentationBundle, cancellationToken);

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter> =>
            Navigate(typeof(TViewModel), param, presentationBundle, cancellationToken);

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var request = new MvxViewModelRequest(typeof(TViewModel), null, presentationBundle);
            var viewModel = ViewModelLoader.LoadViewModel(request, param, null);
            return await NavigateForResult(request, viewModel, default(TResult), cancellationToken).ConfigureAwait(false);
        }

        public Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = new MvxViewModelInstanceRequest(viewModel) { PresentationValues = presentationBundle?.Data };
            ViewModelLoader.ReloadViewModel(viewModel, request, null);
            return Navigate(request, viewModel, cancellationToken);
        }

        public Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = new MvxViewModelInstanceRequest(viewModel) { PresentationValues = presentationBundle?.Data };
            var parameters = new MvxBundle(request.ParameterValues);
            viewModel.Init(parameters);
            MvxViewModelLoader.CallCustomInitMethods(viewModel, parameters);
            viewModel.Start();
            viewModel.Prepare();
            viewModel.Prepare(param);
            viewModel.InitializeTask = viewModel.Initialize() ?? Task.CompletedTask;
            return Navigate(request, viewModel, cancellationToken);
        }

        private async Task<TResult> NavigateForResult<TResult>(MvxViewModelRequest request, IMvxViewModel viewModel, TResult defaultResult, CancellationToken cancellationToken)
        {
            var completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (viewModel is IMvxViewModelResult<TResult> resultViewModel)
                resultViewModel.CloseCompletionSource = completion;
            else
                completion.TrySetResult(defaultResult);
            using (cancellationToken.Register(() => completion.TrySetCanceled()))
            {
                if (!await Navigate(request, viewModel, cancellationToken).ConfigureAwait(false))
                    return defaultResult;
                var result = await completion.Task.ConfigureAwait(false);
                return result is TResult typed ? typed : defaultResult;
            }
        }

        protected virtual async Task<bool> Navigate(MvxViewModelRequest request, IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            var args = new MvxNavigateEventArgs(viewModel, NavigationMode.Show);
            WillNavigate?.Invoke(this, args);
            if (args.Cancel || cancellationToken.IsCancellationRequested)
                return false;

            var instanceRequest = request as MvxViewModelInstanceRequest ?? new MvxViewModelInstanceRequest(viewModel)
            {
                ParameterValues = request.ParameterValues,
                PresentationValues = request.PresentationValues
            };
            var shown = await ViewDispatcher.ShowViewModel(instanceRequest).ConfigureAwait(false);
            if (!shown)
                return false;

            if (viewModel.InitializeTask != null)
                await viewModel.InitializeTask.ConfigureAwait(false);

            DidNavigate?.Invoke(this, args);
            return true;
        }

        /// <summary>
        /// This stub answers true only for a non-null, non-abstract type that implements
        /// IMvxViewModel, while MvvmCross's own CanNavigate(Type) returns true for any type.
        /// </summary>
        public Task<bool> CanNavigate(Type viewModelType) =>
            Task.FromResult(viewModelType != null && typeof(IMvxViewModel).IsAssignableFrom(viewModelType) && !viewModelType.IsAbstract);

        public virtual async Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            var args = new MvxNavigateEventArgs(viewModel, NavigationMode.Close);
            WillClose?.Invoke(this, args);
            if (args.Cancel || cancellationToken.IsCancellationRequested)
                return false;

            var closed = await ViewDispatcher.ChangePresentation(new MvxClosePresentationHint(viewModel)).ConfigureAwait(false);
            DidClose?.Invoke(this, args);
            return closed;
        }

        public async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
        {
            // Taken from the view model while it closes, so a view destroyed during the close does
            // not complete the navigation with the default result first.
            var completion = viewModel.CloseCompletionSource;
            viewModel.CloseCompletionSource = null;
            var closed = await Close(viewModel, cancellationToken).ConfigureAwait(false);
            if (closed)
                completion?.TrySetResult(result);
            else
                viewModel.CloseCompletionSource = completion;
            return closed;
        }

        public async Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default)
        {
            var args = new ChangePresentationEventArgs(hint);
            WillChangePresentation?.Invoke(this, args);
            var result = await ViewDispatcher.ChangePresentation(hint).ConfigureAwait(false);
            args.Result = result;
            DidChangePresentation?.Invoke(this, args);
            return result;
        }
    }
}
