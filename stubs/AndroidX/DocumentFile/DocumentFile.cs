// Stand-in for AndroidX DocumentFile (AndroidX.DocumentFile.Provider): the files of a folder picked by the user, read from the file system.
using System.IO;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace AndroidX.DocumentFile.Provider
{
    [Register("androidx/documentfile/provider/DocumentFile")]
    public class DocumentFile : Java.Lang.Object
    {
        readonly string path;

        DocumentFile(string path) { this.path = path; }

        /// <summary>
        /// Here the uri's path is read as a file-system path. AndroidX reads the document through
        /// the content resolver.
        /// </summary>
        public static DocumentFile FromTreeUri(Context context, Android.Net.Uri treeUri) => new DocumentFile(treeUri.Path);
        public static DocumentFile FromSingleUri(Context context, Android.Net.Uri singleUri) => new DocumentFile(singleUri.Path);
        public static DocumentFile FromFile(Java.IO.File file) => new DocumentFile(file.AbsolutePath);

        public string Name => System.IO.Path.GetFileName(path.TrimEnd('/'));
        public Android.Net.Uri Uri => Android.Net.Uri.FromFile(new Java.IO.File(path));
        public bool IsDirectory => Directory.Exists(path);
        public bool IsFile => File.Exists(path);
        public bool Exists() => IsDirectory || IsFile;
        public long Length() => IsFile ? new FileInfo(path).Length : 0;

        public DocumentFile[] ListFiles() =>
            IsDirectory ? Directory.EnumerateFileSystemEntries(path).OrderBy(p => p).Select(p => new DocumentFile(p)).ToArray() : new DocumentFile[0];
    }
}
