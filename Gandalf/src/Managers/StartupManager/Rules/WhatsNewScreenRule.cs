/*
 * Reuses the pager rule's registration and view showing, but matches on ForceWhatsNew from the use
 * case instead of the dialog's static flag. The pager can therefore appear without the dialog
 * step.
 */
using System.Threading.Tasks;
using Gandalf.Classes;

namespace Gandalf.Managers.StartupManager.Rules;

public class WhatsNewScreenRule : WhatsNewViewPagerViewRule
{
    private readonly IGetWhatsNewUseCase _getWhatsNewUseCase;

    public WhatsNewScreenRule(
        IGetWhatsNewUseCase getWhatsNewUseCase,
        IRegisterShownWhatsNewScreenUseCase registerShownWhatsNewScreenUseCase) :
        base(registerShownWhatsNewScreenUseCase)
    {
        _getWhatsNewUseCase = getWhatsNewUseCase;
    }

    public override Task<bool> IsMatchAsync()
    {
        return Task.FromResult(_getWhatsNewUseCase.Execute().ForceWhatsNew);
    }
}
