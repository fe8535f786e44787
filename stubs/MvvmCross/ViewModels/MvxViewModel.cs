// Stand-in for MvvmCross: view model interfaces and bases with their lifecycle calls.
using System;
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModel : IMvxNotifyPropertyChanged
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);

        void Init(IMvxBundle parameters);
        void ReloadState(IMvxBundle state);
        void Start();
        void SaveState(IMvxBundle state);

        void Prepare();
        Task Initialize();

        /// <summary>The running or finished Initialize() started by the view model loader.</summary>
        Task InitializeTask { get; set; }
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        /// <summary>Set by the navigation service; Close(viewModel, result) completes it.</summary>
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        protected MvxViewModel()
        {
        }

        public virtual void ViewCreated()
        {
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDisappearing()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }

        public void Init(IMvxBundle parameters) => InitFromBundle(parameters);

        public void ReloadState(IMvxBundle state) => ReloadFromBundle(state);

        public virtual void Start()
        {
        }

        public void SaveState(IMvxBundle state) => SaveStateToBundle(state);

        protected virtual void InitFromBundle(IMvxBundle parameters)
        {
        }

        protected virtual void ReloadFromBundle(IMvxBundle state)
        {
        }

        protected virtual void SaveStateToBundle(IMvxBundle bundle)
        {
        }

        public virtual void Prepare()
        {
        }

        public virtual Task Initialize() => Task.CompletedTask;

        public Task InitializeTask { get; set; }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModelResult<TResult> : MvxViewModel, IMvxViewModelResult<TResult>
    {
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// When a finishing view is destroyed before a result was set, this stub completes
        /// CloseCompletionSource with default(TResult), unlike MvvmCross, whose MvxViewModelResult
        /// cancels it there with TrySetCanceled, so the awaited task ends as a cancelled one rather
        /// than as a completed one with a default value.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            // A view that finishes without a result completes the navigation with the default.
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted)
                CloseCompletionSource.TrySetResult(default(TResult));
            base.ViewDestroy(viewFinishing);
        }
    }

    public abstract class MvxViewModel<TParameter, TResult> : MvxViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
    {
        public abstract void Prepare(TParameter parameter);
    }

    /// <summary>Stands for "no view model" where a view needs one.</summary>
    public class MvxNullViewModel : MvxViewModel
    {
    }
}
