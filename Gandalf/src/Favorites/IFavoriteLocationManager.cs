/*
 * Starts and stops favorite region monitoring, reports whether start succeeded, and handles a
 * region entry by favorite id through a dialog, a program change or a cancel.
 */
namespace Gandalf.Favorites;

public interface IFavoriteLocationManager
{
    bool IsMonitoring { get; }
    public bool StartMonitoring();
    public void StopMonitoring();
    public void FavoriteRegionEnteredDialog(int favoriteId);
    public void FavoriteRegionEnteredChangeProgram(int favoriteId);
    public void FavoriteRegionEnteredChangeProgramCancel(int favoriteId);
}
