/*
 * Lists how a favorite changed and where a favorite action came from.
 */
using CyveZo.App.Tracking.External;

namespace Gandalf.Favorites;

public enum FavoriteUpdatedAction
{
    Inserted,
    Updated,
    Deleted
}

public enum FavoriteOrigin
{
    UserInteraction,
    Geofence,
    AIAssistant
}
