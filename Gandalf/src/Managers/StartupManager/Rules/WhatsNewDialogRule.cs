/*
 * Shows the What's New dialog once when the use case reports ShowWhatsNew. On close it stores the
 * dialog's result in a static flag, which WhatsNewViewPagerViewRule reads to decide whether to
 * show the pager.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels;

namespace Gandalf.Managers.StartupManager.Rules;

public class WhatsNewDialogRule : ShowViewRuleAsync<WhatsNewDialog, bool>, IExecuteOnce
{
    private readonly IGetWhatsNewUseCase _getWhatsNewUseCase;
    public static bool ShowWhatsNewPagerView;

    public WhatsNewDialogRule(IGetWhatsNewUseCase getWhatsNewUseCase)
    {
        // Each new instance clears any result left by an earlier one, so the pager rule sees false
        // until this dialog closes.
        ShowWhatsNewPagerView = false;
        _getWhatsNewUseCase = getWhatsNewUseCase;
    }

    public override bool ShowInDemoMode => true;

    public override bool ShowInEntryFlow => false;

    public override Task<bool> IsMatchAsync()
    {
        return Task.FromResult(_getWhatsNewUseCase.Execute().ShowWhatsNew);
    }

    protected override void OnClose(bool result)
    {
        // Set before the base close handling runs.
        ShowWhatsNewPagerView = result;
        base.OnClose(result);
    }

    public bool IsExecuted { get; set; }
}
