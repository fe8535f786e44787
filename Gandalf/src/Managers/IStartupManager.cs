using Gandalf.Managers.StartupManager.Rules;
using System.Threading.Tasks;

namespace Gandalf.Managers
{
    /// <summary>
    /// Runs startup rules; GetRule returns one rule by its concrete type, so a rule type should be
    /// registered once.
    /// </summary>
    public interface IStartupManager
    {
        Task Start();
        void Stop();
        TRule GetRule<TRule>()
            where TRule : IRuleAsync;

        /// <summary>
        /// True is running - False if stopped
        /// </summary>
        bool IsRunning { get; }
    }
}
