/*
 * Shows the terms view when the user has not accepted the terms and no terms update must be shown.
 * It applies only while in the entry flow or after it completed. Execution calls the base Start
 * and subscribes one handler to both accept and decline. It then navigates to the terms view and
 * awaits the base Wait, which the handler ends by unsubscribing and calling Complete.
 */
using System;
using System.Threading.Tasks;
using Gandalf.EntryFlow;
using Gandalf.Terms;
using Gandalf.ViewModels.Terms;
using MvvmCross.Navigation;

namespace Gandalf.Managers.StartupManager.Rules;

public class TermsRule : RuleAsync
{
    private readonly ITermsManager _termsManager;
    private readonly IMvxNavigationService _navigationService;
    private readonly IEntryFlowManager _entryFlowManager;

    public TermsRule(ITermsManager termsManager, IMvxNavigationService navigationService, IEntryFlowManager entryFlowManager)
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
            // The negated MustShowUpdates splits cases with TermsMustBeUpdatedRule. With terms not
            // accepted and MustShowUpdates false, only this rule matches; with terms accepted,
            // neither does.
            var match = !_termsManager.IsTermsAccepted() && !_termsManager.MustShowUpdates();
            return Task.FromResult(match);
        }

        return Task.FromResult(false);
    }

    public override async Task<bool> ExecuteAsync()
    {
        Start();

        _termsManager.TermsAccepted += TermsRuleCompleted;
            // if the terms is not shown to the user they can get to the app by other means
        _termsManager.TermsDeclined += TermsRuleCompleted;

        await TermsViewModel.Navigate(_navigationService);
        return await Wait();
    }

    /// <summary>
    /// Whichever of accept or decline fires first removes both subscriptions and completes the rule
    /// once.
    /// </summary>
    private void TermsRuleCompleted(object sender, EventArgs e)
    {
        _termsManager.TermsAccepted -= TermsRuleCompleted;
        _termsManager.TermsDeclined -= TermsRuleCompleted;
        Complete();
    }
}
