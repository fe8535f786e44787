/*
 * Startup rule that asks the AI assistant manager for authorization, matching unconditionally in
 * demo mode and during entry flow.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Managers.AIAssistantManager;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class AIAssistantRule : IRuleAsync, IExecuteOnce
    {
        private readonly IAIAssistantManager _aiAssistantManager;

        public AIAssistantRule(IAIAssistantManager aiAssistantManager)
        {
            _aiAssistantManager = aiAssistantManager ?? throw new ArgumentNullException(nameof(aiAssistantManager));
        }

        public bool ShowInDemoMode => true;

        public bool ShowInEntryFlow => true;

        public Task<bool> IsMatchAsync() => Task.FromResult(true);

        public async Task<bool> ExecuteAsync()
        {
            // Awaited so the startup loop waits for authorization before moving on; afterwards the
            // loop sets IsExecuted, which makes later passes skip this rule.
            await _aiAssistantManager.RequestAuthorization();
            return true;
        }

        public bool IsExecuted { get; set; }
    }
}
