/*
 * Shows updated terms when the user has not accepted the terms and the terms manager says updates
 * must be shown. It applies only while in the entry flow or after it completed. Execution calls
 * the base Start and subscribes one handler to both accept and decline. It then navigates to the
 * updates view and awaits the base Wait. The handler removes both subscriptions and calls
 * Complete.
 */
using System;
using System.Threading.Tasks;
using Gandalf.EntryFlow;
using Gandalf.Terms;
using MvvmCross.Navigation;

namespace Gandalf.Managers.StartupManager.Rules;

public class TermsMustBeUpdatedRule : RuleAsync
{
    private readonly ITermsManager _termsManager;
    private readonly IMvxNavigationService _navigationService;
    private readonly IEntryFlowManager _entryFlowManager;

    public TermsMustBeUpdatedRule(ITermsManager termsManager, IMvxNavigationService navigationService, IEntryFlowManager entryFlowManager)
    {
        _termsManager = termsManager ?? throw new ArgumentNullException(nameof(termsManager));
        _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
        _entryFlowManager = entryFlowManager ?? throw new ArgumentNullException(nameof(entryFlowManager));
    }

    public override bool ShowInDemoMode => false;

    public override bool ShowInEntryFlow => true;

    public override Task<bool> IsMatchAsync()
    {
        if (_entryFlowManager.IsInEntryFlow || _entryFlowManager.IsEntryFlowCompleted)
        {
            // Mirror of TermsRule, which requires MustShowUpdates to be false. For example, terms
            // not accepted and MustShowUpdates true makes this rule match and TermsRule not, so at
            // most one of the two matches.
            var match = !_termsManager.IsTermsAccepted() && _termsManager.MustShowUpdates();
            return Task.FromResult(match);
        }

        return Task.FromResult(false);
    }

    public override async Task<bool> ExecuteAsync()
    {
        Start();

        _termsManager.TermsAccepted += TermsRuleCompleted;
        _termsManager.TermsDeclined += TermsRuleCompleted;

        await TermsUpdatesViewModel.Navigate(_navigationService);
        return await Wait();
    }

    /// <summary>
    /// Accepting and declining both finish the rule. Removing both subscriptions keeps a later
    /// event from calling Complete again.
    /// </summary>
    private void TermsRuleCompleted(object sender, EventArgs e)
    {
        _termsManager.TermsAccepted -= TermsRuleCompleted;
        _termsManager.TermsDeclined -= TermsRuleCompleted;

        Complete();
    }
}
