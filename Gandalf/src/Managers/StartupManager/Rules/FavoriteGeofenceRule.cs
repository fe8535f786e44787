/*
 * Startup rule that starts favorite-location monitoring on every startup pass outside entry flow,
 * demo mode included.
 */
using System.Threading.Tasks;
using Gandalf.Favorites;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class FavoriteGeofenceRule : IRuleAsync
    {
        private readonly IFavoriteLocationManager _favoriteLocationManager;
        
        public FavoriteGeofenceRule(IFavoriteLocationManager favoriteLocationManager)
        {
            _favoriteLocationManager = favoriteLocationManager;
        }

        public bool ShowInDemoMode => true;

        public bool ShowInEntryFlow => false;

        public Task<bool> IsMatchAsync() => Task.FromResult(true);

        public Task<bool> ExecuteAsync()
        {
            // There is no execute-once or cooldown guard, so StartMonitoring is called again each
            // time the startup manager runs.
            _favoriteLocationManager.StartMonitoring();
            return Task.FromResult(true);
        }
    }
}
