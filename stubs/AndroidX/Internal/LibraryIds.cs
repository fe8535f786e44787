// Stand-in for AndroidX: the resource ids of the libraries' own views (search_src_text, snackbar_text ...), which the app's generated resources hold.
using System;
using Android.Views;

namespace AndroidX
{
    internal static class LibraryIds
    {
        public static int Find(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var idType = assembly.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant+Id", false);
                var field = idType?.GetField(name);
                if (field != null)
                {
                    return (int)field.GetValue(null);
                }
            }
            return View.NoId;
        }
    }
}
