/*
 * Subclasses the Android resource designer class so its resource IDs are reachable under this
 * namespace.
 */
namespace CyveZo.App.Model.Droid.NET8
{
    public class Resource : global::_Microsoft.Android.Resource.Designer.Resource
    {

    }
}
