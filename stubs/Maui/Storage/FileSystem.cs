// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.Storage.FileSystem, with the app's folders under the run's Android data folder.
using System.IO;

namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        public static string CacheDirectory => Folder("cache");

        public static string AppDataDirectory => Folder("files");

        static string Folder(string name)
        {
            var path = Path.Combine(Android.Content.Context.DataDirectory, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
