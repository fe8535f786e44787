// Stand-in for MvvmCross: the Location plugin's tracking mode (foreground only, or also in background).
namespace MvvmCross.Plugin.Location
{
    public enum MvxLocationTrackingMode
    {
        Foreground,
        Background
    }
}
