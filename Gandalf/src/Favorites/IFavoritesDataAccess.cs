/*
 * Stores FavoriteDb rows: read all or by id, save and delete by id (both returning an int), and
 * delete all.
 */
using System.Collections.Generic;

namespace Gandalf.Favorites;

public interface IFavoritesDataAccess
{
    IEnumerable<FavoriteDb> GetFavorites();

    FavoriteDb GetFavorite(int id);

    int SaveFavorite(FavoriteDb item);

    int DeleteFavorite(int id);

    void DeleteAllFavorites();
}
