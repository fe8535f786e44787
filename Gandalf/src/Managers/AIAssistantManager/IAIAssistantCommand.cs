/*
 * Contract for an executable command that reports success and exposes stale and executed flags.
 */
namespace Gandalf.Managers.AIAssistantManager
{
    public interface IAIAssistantCommand
    {
        bool IsStale { get; }

        bool IsExecuted { get; }

        bool Execute();
    }
}
