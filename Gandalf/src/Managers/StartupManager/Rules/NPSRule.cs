/*
 * Starts the NPS flow as a startup rule and keeps the rule pending until that flow reports
 * completion. NPSOptions is a small mutable pair of a selected flag and a string id. The rule
 * matches only with no bound VoIP session, the main screen active and the NPS manager allowing a
 * start. ExecuteAsync subscribes to the completion event, starts the flow, waits for the main
 * screen, then awaits Wait, which the handler releases through Complete.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Managers.NPSManager;
using Gandalf.Extensions;
using Gandalf.Classes;
using Gandalf.Managers.VoipManager;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class NPSOptions
    {
        public NPSOptions(bool selected, StringsIds descriptionId)
        {
            Selected = selected;
            DescriptionId = descriptionId;
        }

        public bool Selected { get; set; }
        public StringsIds DescriptionId { get; set; }
    }

    public class NPSRule : RuleAsync
    {
        private readonly IGNPresenter _presenter;
        private readonly INPSManager _npsManager;
        private readonly IVoipManager _voipManager;

        public event EventHandler<bool> OnCompletion;

        public override bool ShowInDemoMode => false;
        public override bool ShowInEntryFlow => false;

        public NPSRule(IGNPresenter presenter, INPSManager npsManager, IVoipManager voipManager)
        {
            _presenter = presenter ?? throw new System.ArgumentNullException(nameof(presenter));
            _npsManager = npsManager ?? throw new System.ArgumentNullException(nameof(npsManager));
            _voipManager = voipManager ?? throw new System.ArgumentNullException(nameof(voipManager));
        }

        public override Task<bool> IsMatchAsync()
        {
            if (_voipManager.IsBound)
            {
                return Task.FromResult(false);
            }

            return Task.FromResult(_presenter.IsMainScreenActive() && _npsManager.CanStartNPSFlow());
        }

        public override async Task<bool> ExecuteAsync()
        {
            // Start and the subscription come before StartNPSFlow, so a completion raised while
            // the flow starts still reaches the handler.
            Start();
            _npsManager.NPSFlowEvents.NPSFlowCompleted += NPSFlowCompleted;
            await _npsManager.StartNPSFlow();
            await _presenter.WaitForMainScreen();
            return await Wait();
        }

        private void NPSFlowCompleted(object sender, EventArgs e)
        {
            // Unsubscribes before completing, so each execution is released at most once and
            // handlers do not accumulate.
            _npsManager.NPSFlowEvents.NPSFlowCompleted -= NPSFlowCompleted;
            Complete();
        }
    }
}
