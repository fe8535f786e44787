using System;
using System.Threading.Tasks;
using CyveZo.App.Common;
using CyveZo.App.Common.ErrorHandling;
using CyveZo.App.Common.Extensions;
using MvvmCross.Commands;

namespace Gandalf
{
    /// <summary>
    /// A command base class that stores the parameter given to CanExecute and Execute as the model
    /// and hands it to the implementations; the command cannot execute while it is running.
    /// </summary>
    /// <typeparam name="T">The type of the command parameter</typeparam>
    public abstract class AbstractCommand<T> : IMvxCommand
    {
        private bool isRunning;
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Both entry points store the parameter as Model first, so the parameterless overloads act
        /// on the last parameter seen.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            SetModel(parameter);
            return CanExecute();
        }

        public void Execute(object parameter)
        {
            SetModel(parameter);
            Execute();
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged.Raise(this, EventArgs.Empty);
        }

        public void Execute()
        {
            ExecuteImpl(Model);
        }

        public bool CanExecute()
        {
            // A running command reports false regardless of the implementation's answer.
            return !IsRunning && CanExecuteImpl(Model);
        }

        /// <summary>
        /// Override if you want some logic in the CanExecute method
        /// </summary>
        protected abstract bool CanExecuteImpl(T model);

        /// <summary>
        /// Override if you want custom logic in the execute method
        /// </summary>
        protected abstract void ExecuteImpl(T model);

        protected T Model { get; set; }
        
        protected bool IsRunning
        {
            get => isRunning;
            set
            {
                // Only real changes raise CanExecuteChanged, so repeated Begin/Stop calls do not
                // flood listeners.
                if (value == isRunning)
                {
                    return;
                }

                isRunning = value;
                RaiseCanExecuteChanged();
            }
        }

        protected virtual void BeginRunning()
        {
            IsRunning = true;
        }

        protected virtual void StopRunning()
        {
            IsRunning = false;
        }

        /// <summary>
        /// Shows the error through the given view model if any, otherwise logs it through the
        /// LogManager singleton.
        /// </summary>
        protected async Task PresentErrorAsync(Exception ex, LogSource source, IMessagePresentingViewModel vm = null)
        {
            if (vm != null)
            {
                await vm.PresentErrorAsync(ex);
            }
            else
            {
                var logManager = await Singleton.Get<LogManager>();
                
                logManager.PresentException(ex, MessageLevel.Error, source);
            }
        }

        /// <summary>
        /// Null maps to default(T); any other parameter must be a T or the cast throws
        /// InvalidCastException.
        /// </summary>
        private void SetModel(object parameter)
        {
            if (parameter == null)
            {
                Model = default;
            }
            else
            {
                Model = (T) parameter;
            }
        }
    }
}
