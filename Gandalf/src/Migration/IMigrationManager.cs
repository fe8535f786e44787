/*
 * Contract that takes migration tasks through AddTask and runs an Execute step.
 */
namespace Gandalf.Migration
{
    public interface IMigrationManager
    {
        void AddTask(IMigrationTask task);

        void Execute();
    }
}
