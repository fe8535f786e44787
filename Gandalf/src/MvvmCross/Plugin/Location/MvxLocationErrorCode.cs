// Stand-in for MvvmCross: the Location plugin's error codes.
namespace MvvmCross.Plugin.Location
{
    public enum MvxLocationErrorCode
    {
        ServiceUnavailable,
        PositionUnavailable
    }
}
