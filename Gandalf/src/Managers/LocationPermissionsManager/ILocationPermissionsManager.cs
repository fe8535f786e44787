/*
 * Contract exposing whether the permission is granted and a settable badge-ignore flag.
 */
namespace Gandalf.Managers.LocationPermissionsManager
{
    public interface ILocationPermissionsManager
    {
        bool IsGranted { get; }
        bool IgnoreBadge { get; set; }
    }
}
