/*
 * Relays navigation requests from view models to the Android presenter, running each presenter
 * call on the main thread. It also raises events so other code can observe shows, closes,
 * refreshes and hierarchical closes. When the presenter is an IGNPresenter, its view-showing
 * notifications are raised again as ShowViewModelCalled, and the back and next helpers feed the
 * same events without navigating.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Logging;
using Gandalf.ViewModels;

#nullable enable

namespace Gandalf.Droid.Cross
{
    public class DroidViewDispatcher : MvxAndroidMainThreadDispatcher, IGNViewDispatcher, MvvmCross.Views.IMvxViewDispatcher
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<DroidViewDispatcher>();
        private readonly IMvxAndroidViewPresenter _presenter;

        public event EventHandler<ViewModelEventArgs>? ShowViewModelCalled;
        public event EventHandler<ViewModelEventArgs>? CloseCalled;
        public event EventHandler<ViewModelEventArgs>? RefreshViewModelCalled;
        public event EventHandler<HierachicalClosePresentationHint>? HierachicalCloseCalled;
        
        public DroidViewDispatcher(IMvxAndroidViewPresenter presenter)
        {
            _presenter = presenter;

            // A presenter of another type still handles navigation, but its shows never reach
            // ShowViewModelCalled through this subscription.
            if (_presenter is IGNPresenter gnPresenter)
            {
                gnPresenter.OnViewShowing += OnViewShowing;
            }
        }

        private void OnViewShowing(object? sender, ViewShowingEventArgs e)
        {
            ShowViewModelCalled?.Invoke(this, new ViewModelEventArgs(e.ViewType, e.ViewModel));
        }

        /// <summary>
        /// The returned task is true as soon as the show is queued. It neither waits for nor
        /// reflects the result of the presenter's Show.
        /// </summary>
        public Task<bool> ShowViewModel(MvxViewModelRequest request)
        {
            // from MVVMCross doc: "we recommend doing it in an async Mvx lifecycle method (like ViewsContainer.ViewModelLoaded or MyActivity.OnViewModelSet)"
            RequestMainThreadAction(() =>
            {
                Logger.Trace("DroidNavigation", $"Navigate requested");
                _presenter.Show(request);
            });

            return Task.FromResult(true);
        }
        
        /// <summary>
        /// Events for matching hint types fire synchronously on the calling thread, before the
        /// presenter sees the hint. A hint whose view model is null raises no event but is still
        /// passed on to the presenter.
        /// </summary>
        public Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is MvxClosePresentationHint closeHint && closeHint.ViewModelToClose != null)
            {
                CloseCalled?.Invoke(this, new ViewModelEventArgs(closeHint.ViewModelToClose));
            }
            
            if (hint is RefreshViewModelPresentationHint refreshHint && refreshHint.ViewModelToRefresh != null)
            {
                RefreshViewModelCalled?.Invoke(this, new ViewModelEventArgs(refreshHint.ViewModelToRefresh));
            }

            if (hint is HierachicalClosePresentationHint hierachicalClose && hierachicalClose.ViewModelToClose != null)
            {
                HierachicalCloseCalled?.Invoke(this, hierachicalClose);
            }
            
            RequestMainThreadAction(() =>
            {
                _presenter.ChangePresentation(hint);
            });
            
            return Task.FromResult(true);
        }
        
        /// <summary>
        /// Only raises CloseCalled for observers; nothing is closed here, and viewModelType may be
        /// null.
        /// </summary>
        public void OnDroidBackPressed(IMvxViewModel viewModel, Type? viewModelType = null)
        {
            CloseCalled?.Invoke(this, new ViewModelEventArgs(viewModelType, viewModel));
        }

        /// <summary>
        /// Only notifies observers through ShowViewModelCalled, the same event presenter-driven
        /// shows use; no navigation happens.
        /// </summary>
        public void OnDroidNextPressed(IMvxViewModel viewModel, Type? viewModelType = null)
        {
            ShowViewModelCalled?.Invoke(this, new ViewModelEventArgs(viewModelType, viewModel));
        }
    }
}
