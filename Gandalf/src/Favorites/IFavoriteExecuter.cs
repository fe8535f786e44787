/*
 * Checks whether a favorite can be applied, applies it together with its origin, exposes an
 * applied event and manages favorite selection.
 */
using System;
using CyveZo.App.Model;
using CyveZo.App.Tracking.External;


namespace Gandalf.Favorites;

public interface IFavoriteExecuter
{
	event EventHandler<FavoriteAppliedEventArgs> FavoriteApplied;

	bool CanApplyFavorite(Favorite favorite);

    void ApplyFavorite(Favorite favorite, FavoriteOrigin origin);

    void DeselectFavorites();

    void ToggleSelectFavorite(Favorite favorite, bool toggleSelect);
}
