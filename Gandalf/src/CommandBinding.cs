/*
 * Binds an MvvmCross command and a fixed argument to a caller's handler and a callback that
 * receives the command's executable state. The public constructor subscribes to the command,
 * stores the handler and callback, then raises CanExecuteChanged once so the callback starts with
 * the current state. Disposing detaches from the command and clears the handler; the internal
 * handlers throw ObjectDisposedException if called afterwards.
 */
using System;
using MvvmCross.Commands;

namespace Gandalf
{
    /// <summary>
    /// CommandBinding is used to handle bindings to a command and handle bindings to the associated events
    /// /// Instances of this class are intended to be short lived. A good example is for a tap in row of a table
    /// </summary>
    public class CommandBinding : IDisposable
    {
        /// <summary>
        /// Only the public overload calls Setup, so a subclass using this constructor gets no
        /// initial CanExecute report unless it calls Setup itself.
        /// </summary>
        protected CommandBinding(IMvxCommand command, object argument)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            Command = command;
            Argument = argument;
            Command.CanExecuteChanged += Command_CanExecuteChanged;
        }

        public CommandBinding(IMvxCommand command, object argument, EventHandler executeHandler, Action<bool> canExecuteChangedAction) : this(command, argument)
        {
            if (canExecuteChangedAction == null)
            {
                throw new ArgumentNullException(nameof(canExecuteChangedAction));
            }
            
            if (executeHandler == null)
            {
                throw new ArgumentNullException(nameof(executeHandler));
            }

            ExecuteHandler = executeHandler;
            CanExecuteChangedAction = canExecuteChangedAction;
            // Setup comes last so the callback is already stored when the initial
            // CanExecuteChanged arrives.
            Setup();
        }

        private EventHandler executeHandler;
        /// <summary>
        /// The setter stores a combined delegate of the supplied handler followed by
        /// HandleExecuteEventHandler, so invoking ExecuteHandler runs the caller's handler and then
        /// executes the command; assigning null leaves the field null.
        /// </summary>
        protected EventHandler ExecuteHandler
        {
            get => executeHandler;
            set
            {
                if(executeHandler != null)
                    executeHandler -= HandleExecuteEventHandler;

                executeHandler = value;
                    
                if(executeHandler != null)
                    executeHandler += HandleExecuteEventHandler;

            }
        } 

        protected void HandleExecuteEventHandler(object sender, EventArgs e)
        {
            if(isDisposed)
                throw new ObjectDisposedException(DisposedMessage);

            Command.Execute(Argument);
        }

        protected Action<bool> CanExecuteChangedAction { get; set; }

        protected object Argument { get; set; }

        protected IMvxCommand Command { get; set; }

        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(DisposedMessage);
            }
            
            // Asks the command with the bound argument each time; for an AbstractCommand this also
            // stores the argument as its model.
            CanExecuteChangedAction?.Invoke(Command.CanExecute(Argument));
        }
        
        /// <summary>
        /// Raising through the command notifies every subscriber of that command, not just this
        /// binding, and comes back here through Command_CanExecuteChanged.
        /// </summary>
        protected void Setup()
        {
            // ensure state is correct from the init
            Command.RaiseCanExecuteChanged();
        }
        
        #region IDisposable Support

        private const string DisposedMessage = "CommandBinding is disposed and cannot be used";

        private bool isDisposed;
        
        /// <summary>
        /// Calls Dispose(true) and GC.SuppressFinalize to support proper disposal of the object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the managed cleanup has already run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implements the Disposable pattern found here https://msdn.microsoft.com/en-us/library/b1yfkh5e(v=vs.110).aspx
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so unsubscribing happens at most once.
            if (isDisposed)
            {
                return;
            }
            
            // Only an explicit Dispose touches the command and delegates; the finalizer path just
            // marks the instance disposed.
            if (disposing)
            {
                Command.CanExecuteChanged -= Command_CanExecuteChanged;
                Command = null;
                executeHandler -= HandleExecuteEventHandler;
                executeHandler = null;
            }

            isDisposed = true;
        }

        ~CommandBinding()
        {
            Dispose(false);
        }
        #endregion
    }
}
