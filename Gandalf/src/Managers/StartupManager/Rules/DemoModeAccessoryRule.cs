/*
 * Startup rule that removes every demo accessory device on each startup pass while demo mode is
 * off, including during entry flow.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Demo;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class DemoModeAccessoryRule : IRuleAsync
    {
        private readonly IDemoAccessoryManager _demoAccessoryManager;
        
        public DemoModeAccessoryRule(IDemoAccessoryManager demoAccessoryManager)
        {
            _demoAccessoryManager = demoAccessoryManager ?? throw new ArgumentNullException(nameof(demoAccessoryManager));
        }

        /// <summary>
        /// False makes the startup loop skip this rule in demo mode, so demo devices are kept
        /// there.
        /// </summary>
        public bool ShowInDemoMode => false;

        public bool ShowInEntryFlow => true;

        public Task<bool> IsMatchAsync() => Task.FromResult(true);

        public Task<bool> ExecuteAsync()
        {
            _demoAccessoryManager.RemoveAllDemoDevices();

            return Task.FromResult(true);
        }
    }
}
