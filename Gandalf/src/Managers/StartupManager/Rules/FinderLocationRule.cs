/*
 * Startup rule that resolves FinderLocationManager from the IoC container once, outside demo mode
 * and entry flow.
 */
using System.Threading.Tasks;
using Gandalf.Favorites;
using Gandalf.Location;
using MvvmCross;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class FinderLocationRule : IRuleAsync, IExecuteOnce
    {
        public bool ShowInDemoMode => false;

        public bool ShowInEntryFlow => false;

        public Task<bool> IsMatchAsync() => Task.FromResult(true);

        public Task<bool> ExecuteAsync()
        {
            // The resolved instance is discarded immediately; only the resolution happens here.
            var _ = Mvx.IoCProvider.Resolve<FinderLocationManager>();
            return Task.FromResult(true);
        }

        public bool IsExecuted { get; set; }
    }
}
