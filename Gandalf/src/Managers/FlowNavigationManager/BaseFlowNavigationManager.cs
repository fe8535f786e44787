/*
 * Drives a flow of screens through the MvvmCross navigation service and keeps a stack of entries,
 * each holding the request and the view model that was shown for it. At most one modal entry is
 * kept outside the stack. NavigateAsync pushes an entry, tells the outgoing view model it will
 * unload, navigates, and waits for the presenter to report the screen change. The shown view model
 * then calls RegisterViewModelAsCurrent or its modal variant so the entry knows its instance.
 * NavigateBack removes two entries and navigates again to the earlier one, which puts it back.
 * Subclasses wire their flow events through the attach/detach hooks that Initialize, Stop and
 * Finalize call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Extensions;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Logging;

namespace Gandalf.Managers.FlowNavigationManager
{
    /// <summary>
    /// A non-generic base with an empty Dispose, so managers of any parameter type can be held and
    /// disposed as one type.
    /// </summary>
    public abstract class BaseFlowNavigationManager : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }

    public abstract class BaseFlowNavigationManager<TViewModelParameter> : BaseFlowNavigationManager
    {
        private bool _backButtonIsEnabled;
        /// <summary>
        /// The top entry is the screen currently shown. Its ViewModelInstance stays null until
        /// RegisterViewModelAsCurrent runs.
        /// </summary>
        protected readonly Stack<FlowNavigationResult<TViewModelParameter>> NavigationHistory;

        private readonly IMvxNavigationService _navigationService;
        private readonly IGNPresenter _presenter;
        /// <summary>
        /// The modal entry is never pushed onto NavigationHistory, so back navigation skips it.
        /// </summary>
        private FlowNavigationResult<TViewModelParameter> _modalFlowNavigationResult;
        /// <summary>
        /// Set by NavigateBack so that the following NavigateAsync does not call WillUnload a
        /// second time on the screen it has already unloaded.
        /// </summary>
        private bool _skipWillUnloadOnNextNavigation;
        

        private const bool BACK_BUTTON_IS_ENABLED_DEFAULT_VALUE = false;

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<BaseFlowNavigationManager>();
        protected abstract void AttachFlowNavigationEvents();
        protected abstract void DetachFlowNavigationEvents();

        public bool BackButtonIsEnabled
        {
            get => _backButtonIsEnabled;
            set
            {
                if (value == _backButtonIsEnabled) return;

                _backButtonIsEnabled = value;
                Logger.Trace($"BackIsButtonEnabled set to {_backButtonIsEnabled}");
            }
        }

        private bool TopViewModelIsModal
        {
            get => _modalFlowNavigationResult != null;
        }

        
        public BaseFlowNavigationManager(IMvxNavigationService navigationService, IGNPresenter presenter)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            NavigationHistory = new Stack<FlowNavigationResult<TViewModelParameter>>();
        }

        public void RegisterViewModelAsCurrent(IMvxViewModel viewModel)
        {
            // Peek throws InvalidOperationException on an empty stack. This call must therefore
            // follow a non-modal NavigateAsync, and not come right after Initialize or Stop clear
            // the history.
            NavigationHistory.Peek().ViewModelInstance = viewModel;
        }

        public void RegisterModalViewModelAsCurrent(IMvxViewModel viewModel)
        {
            if (_modalFlowNavigationResult == null)
                return;

            _modalFlowNavigationResult.ViewModelInstance = viewModel;
        }

        public void BackButtonTapped()
        {
            // The flag is turned off before navigating, so further taps are ignored until the next
            // screen's parameters enable it again.
            if (BackButtonIsEnabled)
            {
                BackButtonIsEnabled = false;

                NavigateBack();
            }
        }

        public void NavigateBack()
        {
            // The current entry and the one below it are both popped, and NavigateAsync pushes the
            // earlier one again. For example, [A,B,C] unloads C, pops C and B, then navigates to
            // B, leaving [A,B]. With fewer than two entries, Pop throws. The navigation task is
            // not awaited.
            InvokeWillUnloadOnCurrentViewModel();
            NavigationHistory.Pop();
            var previous = NavigationHistory.Pop();
            _skipWillUnloadOnNextNavigation = true;
            _ = NavigateAsync(previous.FlowNavigationParameters, false);
        }

        /// <summary>
        /// When true, every later NavigateAsync is dropped. Nothing in this class sets it back to
        /// false, including Initialize.
        /// </summary>
        public bool HasFlowStopped { get; set; } = false;

        public async Task NavigateAsync(FlowNavigationParameters<TViewModelParameter> flowNavigationParameters, bool isModal = false)
        {
            // The skip flag is read and cleared before the stopped check, so a cancelled
            // navigation still uses it up.
            var skipWillUnload = _skipWillUnloadOnNextNavigation;
            _skipWillUnloadOnNextNavigation = false;

            if (HasFlowStopped)
            {
                Logger.Trace($"Flow stopped - cancelling navigation request - {flowNavigationParameters.ViewModelType}.");
                return;
            }

            Logger.Trace($"Navigating to {flowNavigationParameters.ViewModelType}");

            // An open modal is closed before any navigation, modal or not, so only one modal
            // exists at a time.
            if (TopViewModelIsModal)
            {
                await CloseCurrentModalViewModelAsync();
            }

            if (isModal)
            {
                _modalFlowNavigationResult = new FlowNavigationResult<TViewModelParameter>(flowNavigationParameters);
            }
            else
            {
                // A modal navigation leaves the stack untouched and calls no WillUnload, so the
                // screen underneath stays the current entry.
                if (!skipWillUnload)
                    InvokeWillUnloadOnCurrentViewModel();
                NavigationHistory.Push(new FlowNavigationResult<TViewModelParameter>(flowNavigationParameters));
            }

            BackButtonIsEnabled = flowNavigationParameters.BackButtonIsEnabled;

            // The awaiter is created before Navigate starts, so the wait is already in place when
            // the screen change Navigate causes happens.
            var screenChangeAwaiter = _presenter.WaitForActiveScreenChange();

            // An EmptyViewModelParameter value selects the parameterless Navigate overload.
            if (flowNavigationParameters.ViewModelParameter is EmptyViewModelParameter)
            {
                await _navigationService.Navigate(flowNavigationParameters.ViewModelType);
            }
            else
            {
                await _navigationService.Navigate(flowNavigationParameters.ViewModelType, flowNavigationParameters.ViewModelParameter);
            }

            await screenChangeAwaiter;

            Logger.Trace($"Did navigate to {flowNavigationParameters.ViewModelType}");
        }

        private void InvokeWillUnloadOnCurrentViewModel()
        {
            if (NavigationHistory.Any())
            {
                // Only view models that implement IFlowNavigationViewModel are told. An entry
                // whose instance was never registered is skipped.
                if (NavigationHistory.Peek()?.ViewModelInstance is IFlowNavigationViewModel viewModel)
                {
                    viewModel.WillUnload();
                }
            }
        }

        private void ClearNavigationHistory()
        {
            NavigationHistory.Clear();
        }

        private async Task CloseCurrentViewModelAsync()
        {
            if (NavigationHistory.Any())
            {
                var screenChangeAwaiter = _presenter.WaitForActiveScreenChange();

                // Closes the top view model and removes its entry in the same step.
                await _navigationService.Close(NavigationHistory.Pop().ViewModelInstance);
                await screenChangeAwaiter;
            }
        }

        public async Task CloseCurrentModalViewModelAsync()
        {
            if (_modalFlowNavigationResult == null)
                return;

            var screenChangeAwaiter = _presenter.WaitForActiveScreenChange();

            await _navigationService.Close(_modalFlowNavigationResult.ViewModelInstance);
            _modalFlowNavigationResult = null;
            await screenChangeAwaiter;
        }

        public virtual void Initialize()
        {
            Logger.Trace("Initialize");

            // Handlers are detached before they are attached, so calling Initialize again does not
            // leave them subscribed twice, as long as the subclass detach undoes its attach.
            DetachFlowNavigationEvents();
            InvokeWillUnloadOnCurrentViewModel();
            ClearNavigationHistory();
            AttachFlowNavigationEvents();
            BackButtonIsEnabled = false;
        }

        /// <summary>
        /// Stop clears the state and the hooks but closes no screen, unlike Finalize.
        /// </summary>
        public virtual void Stop()
        {
            Logger.Trace("Stop");

            DetachFlowNavigationEvents();
            InvokeWillUnloadOnCurrentViewModel();
            ClearNavigationHistory();
            BackButtonIsEnabled = false;
        }

        /// <summary>
        /// Finalize closes the modal first and then only the top stacked screen, before it clears
        /// the history and disposes.
        /// </summary>
        public virtual async Task Finalize()
        {
            Logger.Trace("Finalize");

            DetachFlowNavigationEvents();
            InvokeWillUnloadOnCurrentViewModel();

            await CloseCurrentModalViewModelAsync();
            await CloseCurrentViewModelAsync();

            ClearNavigationHistory();

            Dispose();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
