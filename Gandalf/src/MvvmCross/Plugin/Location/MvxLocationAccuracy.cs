// Stand-in for MvvmCross: the Location plugin's accuracy setting.
namespace MvvmCross.Plugin.Location
{
    public enum MvxLocationAccuracy
    {
        Fine,
        Coarse
    }
}
