namespace AppStrings.Android.Shared
{
    /// <summary>
    /// Resource ids of the shared Android strings library; its layouts and ids are built with the app's Resources/.
    /// </summary>
    public class Resource : global::_Microsoft.Android.Resource.Designer.Resource
    {
    }
}
