/*
 * Startup rule that, in demo mode, shows the DemoModeFeatureAvailability view once and records in
 * persistence that the price point differentiation was shown.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.ViewModels;
using Persistence;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class DemoModeFeatureAvailabilityRule : ShowViewRuleAsync<DemoModeFeatureAvailability, bool>
    {
        private readonly IPersistenceManager _persistenceManager;

        public DemoModeFeatureAvailabilityRule(IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager;
        }

        public override bool ShowInDemoMode => true;

        public override bool ShowInEntryFlow => false;

        public override Task<bool> IsMatchAsync()
            => Task.FromResult(DemoModeHelper.IsInDemoMode && !_persistenceManager.HasShownPricePointDifferentiation());

        public override Task<bool> ExecuteAsync()
        {
            // The flag is saved before the base class shows the view and waits, so the view is not
            // matched again even if startup stops while it is open.
            _persistenceManager.SetShownPricePointDifferentiation(true);

            return base.ExecuteAsync();
        }
    }
}
