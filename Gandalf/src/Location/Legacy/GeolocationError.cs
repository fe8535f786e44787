/*
 * Reasons a position could not be obtained: unavailable or unauthorized.
 */
namespace Gandalf.Location.Legacy;

public enum GeolocationError
{
    PositionUnavailable,
    Unauthorized
}
