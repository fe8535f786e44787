/*
 * Unknown is -1, so the default zero value is FullAccuracy, not Unknown.
 */
namespace Gandalf.CommonPermissions;

public enum LocationAccuracy
{
    Unknown = -1,
    FullAccuracy,
    ReducedAccuracy
}
