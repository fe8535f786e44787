/*
 * Event data for favorites. FavoriteExecuter raises FavoriteAppliedEventArgs after pushing a
 * favorite's settings. FavoriteUpdatedEventArgs carries a stored record and its action in fields
 * fixed at construction.
 */
using System;

namespace Gandalf.Favorites;

public class FavoriteAppliedEventArgs : EventArgs
{
    public Favorite Favorite { get; set; }
        
    public FavoriteOrigin Origin { get; set; }
}

public class FavoriteUpdatedEventArgs : EventArgs
{
    public readonly FavoriteDb Favorite;
    public readonly FavoriteUpdatedAction Action;

    public FavoriteUpdatedEventArgs(FavoriteDb favorite, FavoriteUpdatedAction action)
    {
        Favorite = favorite;
        Action = action;
    }
}
