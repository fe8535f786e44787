/*
 * Declares an async rule contract that tests a match and executes, with demo and entry-flow flags,
 * plus cooldown, execute-once and completion-event contracts a rule can also take on.
 */
using System;
using System.Threading.Tasks;

namespace Gandalf.Managers.StartupManager.Rules
{
    public interface IRuleAsync
    {
        bool ShowInDemoMode { get; }
        bool ShowInEntryFlow { get; }
        Task<bool> IsMatchAsync();
        Task<bool> ExecuteAsync();
    }

    public interface ICooldownRule
    {
        /// <summary>
        /// The cooldown is in milliseconds, held as a long.
        /// </summary>
        long CooldownTimeMs { get; }
    }

    public interface IExecuteOnce
    {
        bool IsExecuted { get; set; }
    }

    public interface IRuleCompletion<TResult>
    {
        event EventHandler<TResult> OnCompletion;
    }

    public interface IRuleShowDialog<TResult> : IRuleCompletion<TResult>
    {
        void Execute();
    }
}
