/*
 * Decides whether to prompt for a store review and records that the prompt was shown, using
 * settings held by the persistence manager. CanShowStoreRating checks the shown flag first and
 * then the stored NPS score. ShowStoreRatingAsync writes the flag and then hands the actual
 * display to a subclass. ResetStoreRating deletes the settings returned for the store-rating key
 * prefix, which clears that flag so the prompt can be offered again.
 */
using System;
using System.Linq;
using Persistence;
using System.Threading.Tasks;

namespace Gandalf.Managers.AppRatingManager
{
    public abstract class AppRatingManager : IAppRatingManager
    {
        #region Members
        /// <summary>
        /// Scores at or above this pass; for example a stored 7 allows the prompt and a 6 blocks
        /// it.
        /// </summary>
        private const int NPSScoreLimit = 7;
        private readonly IPersistenceManager _persistenceManager;
        #endregion

        #region Code
        public AppRatingManager(IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
        }

        public virtual bool CanShowStoreRating()
        {
            bool storeRatingHasBeenShown = _persistenceManager.GetUserSettingAsBool("settings.storerating.shown");
            if (storeRatingHasBeenShown)
            {
                return false;
            }
            
            int npsRating = _persistenceManager.GetUserSettingAsInt("settings.npsscore.NPSscore");

            if (npsRating < NPSScoreLimit)
            {
                return false;
            }

            return true;
        }

        public virtual Task ShowStoreRatingAsync()
        {
            // The flag is written before the display task starts, so CanShowStoreRating returns
            // false from here on even if the display is still running or fails.
            _persistenceManager.SetUserSetting("settings.storerating.shown", true);

            return DisplayStoreReview();
        }

        protected abstract Task DisplayStoreReview();

        public void ResetStoreRating()
        {
            ResetSettings("settings.storerating.");
        }

        protected void ResetSettings(string baseKey)
        {
            var settings = _persistenceManager.GetUserSettingsForStringWildCard(baseKey);
            // A null result means there is nothing to delete.
            if (settings==null)
            {
                return;
            }
            var keys = settings.Select(s => s.Key);
            foreach (var key in keys)
            {
                _persistenceManager.DeleteUserSetting(key);
            }
        }
        #endregion
    }
}
