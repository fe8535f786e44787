/*
 * Reads and writes the app's files as text or bytes under one root folder, resolving every name
 * against that folder with GetFullPath. Reading or deleting a missing file returns null or does
 * nothing, instead of throwing. Writes go through Prepare, so any sub folder named in the file
 * name exists before the file is written.
 */
using System;
using System.IO;

namespace Persistence
{
    /// <summary>
    /// The app's files in a folder on disk; file names may hold sub folders, which are made when
    /// a file is written.
    /// </summary>
    public class FileSystemAdapter : IFileSystemAdapter
    {
        private readonly string _folder;

        public FileSystemAdapter(string folder)
        {
            _folder = folder ?? throw new ArgumentNullException(nameof(folder));
        }

        public bool Exists(string fileName) => File.Exists(GetFullPath(fileName));

        /// <summary>
        /// A null name becomes the empty string, so the result is the root folder itself. A rooted
        /// name replaces the root, as Path.Combine does.
        /// </summary>
        public string GetFullPath(string fileName) => Path.GetFullPath(Path.Combine(_folder, fileName ?? string.Empty));

        public string ReadText(string fileName)
        {
            var path = GetFullPath(fileName);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public void WriteText(string fileName, string text)
        {
            var path = Prepare(fileName);
            // Null text writes an empty file instead of throwing. WriteAllBytes treats null data
            // the same way.
            File.WriteAllText(path, text ?? string.Empty);
        }

        public byte[] ReadAllBytes(string fileName)
        {
            var path = GetFullPath(fileName);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public void WriteAllBytes(string fileName, byte[] data)
        {
            var path = Prepare(fileName);
            File.WriteAllBytes(path, data ?? new byte[0]);
        }

        public void Delete(string fileName)
        {
            var path = GetFullPath(fileName);
            if (File.Exists(path))
                File.Delete(path);
        }

        private string Prepare(string fileName)
        {
            var path = GetFullPath(fileName);
            // CreateDirectory does nothing when the folder already exists, so repeated writes to
            // the same sub folder are fine.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }
    }
}
