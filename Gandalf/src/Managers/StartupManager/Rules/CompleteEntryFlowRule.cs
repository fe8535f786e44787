/*
 * Startup rule that ends the entry flow once hearing instruments are paired. It marks the entry
 * flow completed and sets the static MainScreenRule.ShowMainScreen flag; MainScreenRule appears
 * later in the startup order.
 */
using System;
using System.Threading.Tasks;
using Gandalf.EntryFlow;
using CyveZo.App.Model;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class CompleteEntryFlowRule : RuleAsync
    {
        private readonly IEntryFlowManager _entryFlowManager;
        private readonly IHearingModel _hearingModel;

        public CompleteEntryFlowRule(IEntryFlowManager entryFlowManager, IHearingModel hearingModel)
        {
            _entryFlowManager = entryFlowManager ?? throw new ArgumentNullException(nameof(entryFlowManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
        }

        public override bool ShowInDemoMode => false;

        public override bool ShowInEntryFlow => true;

        /// <summary>
        /// Paired means the live hearing system configuration is anything other than None.
        /// </summary>
        private bool HasPairedInstruments => _hearingModel.LiveHearingSystem.Configuration != HearingSystemConfiguration.None;

        public override Task<bool> IsMatchAsync()
        {
            // Both conditions must hold: outside entry flow, or with no paired instruments, the
            // rule does not match.
            if (!_entryFlowManager.IsInEntryFlow)
            {
                return Task.FromResult(false);
            }

            if (!HasPairedInstruments)
            {
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }

        public override Task<bool> ExecuteAsync()
        {
            // Static flag shared with MainScreenRule, set before the entry flow is marked
            // completed.
            MainScreenRule.ShowMainScreen = true;

            _entryFlowManager.IsEntryFlowCompleted = true;

            return Task.FromResult(true);
        }
    }
}
