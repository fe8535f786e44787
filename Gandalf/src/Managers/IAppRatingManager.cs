/*
 * Checks, shows and resets an app store rating prompt.
 */
using System.Threading.Tasks;

namespace Gandalf.Managers;

public interface IAppRatingManager
{
    bool CanShowStoreRating();
    Task ShowStoreRatingAsync();
    void ResetStoreRating();
}
