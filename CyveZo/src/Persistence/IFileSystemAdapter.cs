namespace Persistence
{
    /// <summary>
    /// Files of the app, named relative to its data folder.
    /// </summary>
    public interface IFileSystemAdapter
    {
        bool Exists(string fileName);

        string GetFullPath(string fileName);

        /// <summary>
        /// The file's text; null when there is no such file.
        /// </summary>
        string ReadText(string fileName);

        void WriteText(string fileName, string text);

        /// <summary>
        /// The file's bytes; null when there is no such file.
        /// </summary>
        byte[] ReadAllBytes(string fileName);

        void WriteAllBytes(string fileName, byte[] data);

        void Delete(string fileName);
    }
}
