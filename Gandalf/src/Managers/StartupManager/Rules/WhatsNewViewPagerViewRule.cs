/*
 * Shows the What's New pager once when the dialog rule's static flag is true. It registers the
 * screen as shown before the base class shows the view. WhatsNewScreenRule subclasses it and
 * replaces only the match condition.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels.WhatsNew;

namespace Gandalf.Managers.StartupManager.Rules;

public class WhatsNewViewPagerViewRule : ShowViewRuleAsync<WhatsNewViewPagerViewModel, bool>, IExecuteOnce
{
    private readonly IRegisterShownWhatsNewScreenUseCase _registerShownWhatsNewScreenUseCase;

    public WhatsNewViewPagerViewRule(IRegisterShownWhatsNewScreenUseCase registerShownWhatsNewScreenUseCase)
    {
        _registerShownWhatsNewScreenUseCase = registerShownWhatsNewScreenUseCase;
    }

    public override bool ShowInDemoMode => true;

    public override bool ShowInEntryFlow => false;

    public override Task<bool> IsMatchAsync()
    {
        return Task.FromResult(WhatsNewDialogRule.ShowWhatsNewPagerView);
    }

    public override Task<bool> ExecuteAsync()
    {
        // The shown screen is registered before the base shows the view, so the registration
        // happens whenever execution runs.
        _registerShownWhatsNewScreenUseCase.Execute();
        return base.ExecuteAsync();
    }

    public bool IsExecuted { get; set; }
}
