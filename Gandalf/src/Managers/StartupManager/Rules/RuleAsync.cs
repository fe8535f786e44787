/*
 * Base class for startup rules that pause the startup sequence until an outside event. Start
 * creates a pending task, Wait awaits it, and Complete or Cancel resolve it with true or false.
 */
using System;
using System.Threading.Tasks;

namespace Gandalf.Managers.StartupManager.Rules
{
    public abstract class RuleAsync : IRuleAsync
    {
        public abstract bool ShowInDemoMode { get; }
        public abstract bool ShowInEntryFlow { get; }
        public abstract Task<bool> IsMatchAsync();
        public abstract Task<bool> ExecuteAsync();

        private TaskCompletionSource<bool> _taskCompletionSource;

        /// <summary>
        /// True from Start until Wait finishes; StartupManager.Stop calls Complete on rules where
        /// this is true.
        /// </summary>
        public bool IsExecuting => _taskCompletionSource != null;

        protected void Start()
        {
            if (_taskCompletionSource != null)
            {
                throw new InvalidOperationException("Already started!");
            }

            _taskCompletionSource = new TaskCompletionSource<bool>();
        }

        protected async Task<bool> Wait()
        {
            if (_taskCompletionSource == null)
            {
                throw new InvalidOperationException("Please call Start first!");
            }

            try
            {
                return await _taskCompletionSource.Task;
            }
            finally
            {
                // Cleared in finally so the rule can call Start again on a later pass.
                _taskCompletionSource = null;
            }
        }

        /// <summary>
        /// Does nothing before Start, and repeated calls are ignored by TrySetResult.
        /// </summary>
        public void Complete()
            => _taskCompletionSource?.TrySetResult(true);

        protected void Cancel()
            => _taskCompletionSource?.TrySetResult(false);
    }
}
