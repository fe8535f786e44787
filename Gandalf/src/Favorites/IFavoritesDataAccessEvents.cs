/*
 * Exposes one event that reports favorite changes with FavoriteUpdatedEventArgs.
 */
using System;

namespace Gandalf.Favorites;

public interface IFavoritesDataAccessEvents
{
    event EventHandler<FavoriteUpdatedEventArgs> FavoriteUpdated;
}
