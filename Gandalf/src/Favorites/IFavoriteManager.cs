/*
 * Manages the favorites list through an observable collection suitable for binding. It offers
 * checks before adding, friendly-name validation, loading, snapshots taken from the hearing
 * instrument and lookups by id or selected program. It also adds, updates and deletes favorites
 * and cleans up inconsistent entries.
 */
using System.Collections.ObjectModel;
using CyveZo.App.Accessory;
using CyveZo.App.Model;

namespace Gandalf.Favorites;

/// <summary>
/// IsPossible is zero; each other member names a reason why adding is blocked.
/// </summary>
public enum AddFavoriteEnumStatus
{
    IsPossible,
    MaximumNumberExceeded,
    InAutoProgram,
    TwoDifferentPrograms,
    IsNotConnectedToHI,
    InDAI,
    InStreamerAndMixInActive
}

public interface IFavoriteManager
{
    ObservableCollection<Favorite> Favorites { get; }

    AddFavoriteEnumStatus CanAddFavorite();

    bool HasFavorites();
    bool HasRegionbasedFavorites();

    bool FavoritesFreeSlots();

    /// <summary>
    /// Name length is checked as separate minimum and maximum checks, so each failure can be
    /// reported on its own; uniqueness is a third check.
    /// </summary>
    bool HasFriendlyNameMinLength(string friendlyName);

    bool HasFriendlyNameMaxLength(string friendlyName);

    bool IsFriendlyNameUnique(string friendlyName);

    void LoadFavorites();

    Favorite CreateFavoriteSnapShotFromHI();

    Favorite GetFavorite(int id);

    Favorite GetFavoriteBasedOnSelectedHIProgram(IHearingInstrument hearingInstrument);


    void UpdateFavoriteBasedOnCurrentHISettings(Favorite favorite);

    Favorite AddFavorite(Favorite favorite);

    void UpdateFavorite(Favorite favorite);

    void DeleteFavorite(Favorite favorite);

    void DeleteInconsistentFavorites();
}
