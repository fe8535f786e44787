// Stand-in for Java: java.io (File, Serializable).
using System;
using Android.Runtime;

namespace Java.IO
{
    public interface ISerializable : IJavaObject { }

    public class File : Java.Lang.Object, ISerializable
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child)) { }
        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }

        public string AbsolutePath { get; }
        public string Path => AbsolutePath;
        /// <summary>
        /// Unlike Java, which resolves symbolic links, this stub returns the absolute path
        /// unchanged.
        /// </summary>
        public string CanonicalPath => AbsolutePath;
        public string Name => System.IO.Path.GetFileName(AbsolutePath);
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);
        public File ParentFile => Parent == null ? null : new File(Parent);
        public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
        public bool IsDirectory => System.IO.Directory.Exists(AbsolutePath);
        public bool IsFile => System.IO.File.Exists(AbsolutePath);
        public long Length() => IsFile ? new System.IO.FileInfo(AbsolutePath).Length : 0;
        public bool Mkdirs() { if (Exists()) return false; System.IO.Directory.CreateDirectory(AbsolutePath); return true; }
        public bool Delete()
        {
            if (IsFile) { System.IO.File.Delete(AbsolutePath); return true; }
            // For a non-empty directory System.IO.Directory.Delete throws IOException, whereas
            // Java's File.delete just returns false.
            if (IsDirectory) { System.IO.Directory.Delete(AbsolutePath); return true; }
            return false;
        }
        public File[] ListFiles() => IsDirectory ? Array.ConvertAll(System.IO.Directory.GetFileSystemEntries(AbsolutePath), p => new File(p)) : null;
        public override string ToString() => AbsolutePath;
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path) { Path = path; }
        internal string Path { get; }
        public bool Valid() => Path != null;
        public override string ToString() => Path;
    }
}
