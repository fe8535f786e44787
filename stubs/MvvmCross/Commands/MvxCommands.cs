// Stand-in for MvvmCross: commands (sync and async, with and without a parameter) with CanExecute and RaiseCanExecuteChanged.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Base;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxCommand<T> : IMvxCommand
    {
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
        void Cancel();
        bool IsRunning { get; }
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
        void Cancel();
        bool IsRunning { get; }
    }

    public abstract class MvxCommandBase
    {
        /// <summary>
        /// Handlers are held strongly in this stub. MvvmCross by default subscribes them through a
        /// weak command helper, so there a subscriber can be collected while still subscribed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>When false, CanExecuteChanged is raised on the calling thread.</summary>
        public bool ShouldAlwaysRaiseCECOnUserInterfaceThread { get; set; } = true;

        /// <summary>Raised on the main thread (posted there when called from another thread).</summary>
        public void RaiseCanExecuteChanged()
        {
            void Raise() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

            var dispatcher = MvxSingleton<IMvxMainThreadDispatcher>.Instance;
            if (!ShouldAlwaysRaiseCECOnUserInterfaceThread || dispatcher == null || dispatcher.IsOnMainThread)
                Raise();
            else
                dispatcher.RequestMainThreadAction(Raise);
        }

        /// <summary>A parameter of the wrong type (e.g. null for a value type) becomes the type's default.</summary>
        protected static T Cast<T>(object parameter) => parameter is T typed ? typed : default;
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute() => _canExecute == null || _canExecute();

        public bool CanExecute(object parameter) => CanExecute();

        public void Execute()
        {
            if (CanExecute())
                _execute();
        }

        public void Execute(object parameter) => Execute();
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        public bool CanExecute(object parameter) => CanExecute(Cast<T>(parameter));

        public bool CanExecute() => CanExecute(default(T));

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                _execute(parameter);
        }

        public void Execute(object parameter) => Execute(Cast<T>(parameter));

        public void Execute() => Execute(default(T));
    }

    /// <summary>
    /// Runs an asynchronous action; unless concurrent executions are allowed, CanExecute is false
    /// while one runs.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly bool _allowConcurrentExecutions;
        private int _running;
        private CancellationTokenSource _cancellation;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => _running > 0;

        protected CancellationToken CancelToken => _cancellation?.Token ?? CancellationToken.None;

        public void Cancel() => _cancellation?.Cancel();

        protected bool CanRunAnother => _allowConcurrentExecutions || _running == 0;

        protected async Task Run(Func<CancellationToken, Task> action)
        {
            if (Interlocked.Increment(ref _running) == 1)
            {
                _cancellation = new CancellationTokenSource();
                if (!_allowConcurrentExecutions)
                    RaiseCanExecuteChanged();
            }
            try
            {
                await (action(CancelToken) ?? Task.CompletedTask);
            }
            finally
            {
                if (Interlocked.Decrement(ref _running) == 0)
                {
                    _cancellation = null;
                    if (!_allowConcurrentExecutions)
                        RaiseCanExecuteChanged();
                }
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<CancellationToken, Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
            _execute = _ => execute();
            _canExecute = canExecute;
        }

        public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute() => CanRunAnother && (_canExecute == null || _canExecute());

        public bool CanExecute(object parameter) => CanExecute();

        public Task ExecuteAsync(object parameter = null) => CanExecute() ? Run(_execute) : Task.CompletedTask;

        /// <summary>
        /// MvvmCross hides an OperationCanceledException from a cancelled run when the command is
        /// run through Execute. Here, the exception is rethrown out of this async void method.
        /// </summary>
        public async void Execute(object parameter) => await ExecuteAsync(parameter);

        public void Execute() => Execute(null);
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, CancellationToken, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
            _execute = (parameter, _) => execute(parameter);
            _canExecute = canExecute;
        }

        public MvxAsyncCommand(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => CanRunAnother && (_canExecute == null || _canExecute(parameter));

        public bool CanExecute(object parameter) => CanExecute(Cast<T>(parameter));

        public bool CanExecute() => CanExecute(default(T));

        public Task ExecuteAsync(T parameter) => CanExecute(parameter) ? Run(token => _execute(parameter, token)) : Task.CompletedTask;

        public async void Execute(T parameter) => await ExecuteAsync(parameter);

        public void Execute(object parameter) => Execute(Cast<T>(parameter));

        public void Execute() => Execute(default(T));
    }
}
