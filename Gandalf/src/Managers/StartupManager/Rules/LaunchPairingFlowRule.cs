/*
 * Starts the pairing flow as a startup rule and keeps the rule open until pairing reports
 * completion. IsMatchAsync decides from terms acceptance, an explicit pairing request, a persisted
 * entry-flow-completed flag and the live system's configuration. ExecuteAsync subscribes to the
 * pairing manager's completion event, activates the flow and awaits Wait. The completion handler
 * calls Complete to release that wait.
 */
using System.Threading.Tasks;
using Gandalf.EntryFlow;
using Gandalf.Classes;
using Gandalf.Managers.VoipManager;
using Gandalf.ROS.Common;
using Gandalf.Terms;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.Migration;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class LaunchPairingFlowRule : RuleAsync
    {
        private readonly IPairingFlowManager _pairingFlowManager;
        private readonly ITermsManager _termsManager;
        private readonly IEntryFlowManager _entryFlowManager;
        private readonly Persistence.IPersistenceManager _persistenceManager;
        private readonly CyveZo.App.Model.IHearingModel _hearingModel;
        private readonly Classes.IPermissionManager _permissionManager;

        public LaunchPairingFlowRule(
            IPairingFlowManager pairingFlowManager,
            ITermsManager termsManager,
            IEntryFlowManager entryFlowManager,
            Persistence.IPersistenceManager persistenceManager,
            CyveZo.App.Model.IHearingModel hearingModel,
            Classes.IPermissionManager permissionManager
            )
        {
            _pairingFlowManager = pairingFlowManager;
            _termsManager = termsManager;
            _entryFlowManager = entryFlowManager;
            _persistenceManager = persistenceManager;
            _hearingModel = hearingModel;
            _permissionManager = permissionManager;
        }

        public override bool ShowInDemoMode => false;
        public override bool ShowInEntryFlow => true;

        /// <summary>
        /// Checks run in priority order: without accepted terms it never matches; an explicit
        /// pairing request then wins even after the entry flow is completed; otherwise it matches
        /// only inside the entry flow while the hearing system configuration is still Undefined.
        /// </summary>
        public override Task<bool> IsMatchAsync()
        {
            if (!_termsManager.IsTermsAccepted())
            {
                return Task.FromResult(false);
            }

            if (_pairingFlowManager.IsActivatePairingFlowRequested)
            {
                return Task.FromResult(true);
            }

            if (_persistenceManager.GetUserSettingAsBool("settings.entry.flow.completed"))
            {
                return Task.FromResult(false);
            }

            return Task.FromResult(
                _entryFlowManager.IsInEntryFlow &&
                _hearingModel.LiveHearingSystem.Configuration == CyveZo.App.Model.HearingSystemConfiguration.Undefined);
        }

        public override async Task<bool> ExecuteAsync()
        {
            // Start is called and the handler attached before ActivatePairingFlow, so a completion
            // raised during activation still reaches PairingFlowCompleted.
            this.Start();
            _pairingFlowManager.PairingFlowCompleted += PairingFlowCompleted;
            _pairingFlowManager.ActivatePairingFlow();

            return await this.Wait();
        }

        private void PairingFlowCompleted(object sender, System.EventArgs e)
        {
            // Detaches itself first, so the handler runs at most once per execution and repeated
            // executions do not stack subscriptions, then completes the pending wait.
            _pairingFlowManager.PairingFlowCompleted -= PairingFlowCompleted;
            this.Complete();
        }
    }
}
