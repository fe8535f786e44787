/*
 * Shows the onboarding pager once, for as long as a persisted user setting allows it. Matching
 * reads that flag, and execution clears it before the base class shows the view, so later startups
 * no longer match.
 */
using System.Threading.Tasks;
using Gandalf.ViewModels.OnBoarding;
using Persistence;

namespace Gandalf.Managers.StartupManager.Rules;

public class OnBoardingViewPagerViewRule : ShowViewRuleAsync<OnBoardingViewPagerViewModel, bool>, IExecuteOnce
{
    private const string onBoardingIsAllowedKey = "settings.oboarding.isallowed";

    private readonly IPersistenceManager _persistenceManager;

    public OnBoardingViewPagerViewRule(IPersistenceManager persistenceManager)
    {
        _persistenceManager = persistenceManager;
    }

    public override bool ShowInDemoMode => true;

    public override bool ShowInEntryFlow => false;

    public override Task<bool> IsMatchAsync()
    {
        var onBoardingIsAllowed = _persistenceManager.GetUserSettingAsBool(onBoardingIsAllowedKey);
            
        return Task.FromResult(onBoardingIsAllowed);
    }

    public override Task<bool> ExecuteAsync()
    {
        // The flag is cleared before the base shows the view, so the rule stops matching on later
        // runs however the view is closed.
        _persistenceManager.SetUserSetting(onBoardingIsAllowedKey, false);
        
        return base.ExecuteAsync();
    }

    public bool IsExecuted { get; set; }
}
