/*
 * Starts the entry flow when one is running or pending. It keeps the rule from finishing until the
 * entry flow manager raises an enter, exit or restart event. Execution calls the base Start,
 * subscribes one handler to all three events, and marks the flow as not completed. It then shows
 * the welcome page and awaits the base Wait. The handler's Complete call ends that wait.
 */
using System;
using System.Threading.Tasks;
using Gandalf.EntryFlow;


namespace Gandalf.Managers.StartupManager.Rules;

public class StartEntryFlowRule : RuleAsync
{
    private readonly IEntryFlowManager _entryFlowManager;
    private readonly IGNPresenter _presenter;

    public StartEntryFlowRule(IEntryFlowManager entryFlowManager, IGNPresenter presenter)
    {
        _entryFlowManager = entryFlowManager ?? throw new ArgumentNullException(nameof(entryFlowManager));
        _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
    }

    public override bool ShowInDemoMode => false;

    public override bool ShowInEntryFlow => true;

    public override Task<bool> IsMatchAsync()
    {
        return Task.FromResult(_entryFlowManager.IsInEntryFlow || _entryFlowManager.IsEntryFlowPending);
    }

    public override async Task<bool> ExecuteAsync()
    {
        Start();

        _entryFlowManager.DidEnterEntryFlow += CompleteRule;
        _entryFlowManager.DidExitEntryFlow += CompleteRule;
        _entryFlowManager.DidRestartEntryFlow += CompleteRule;
        // The Terms rules match only while in the entry flow or after it completed, so this reset
        // keeps them gated on the flow state.
        _entryFlowManager.IsEntryFlowCompleted = false;

        await _presenter.ShowWelcomePageAsync();
        return await Wait();
    }

    private void CompleteRule(object sender, EventArgs e)
    {
        // All three subscriptions are removed, so whichever event fires first completes the rule
        // once and later events no longer reach this handler.
        _entryFlowManager.DidEnterEntryFlow -= CompleteRule;
        _entryFlowManager.DidExitEntryFlow -= CompleteRule;
        _entryFlowManager.DidRestartEntryFlow -= CompleteRule;
        Complete();
    }
}
