/*
 * Implements IFileSystemAdapter with no-op operations: writes and deletes discard their input,
 * Exists reports every file as present, and every read or path lookup returns null.
 */
using Persistence;

namespace Gandalf.ROS.Common;

public class DummyFileSystemAdapter : IFileSystemAdapter
{
    public void Delete(string fileName)
    {
    }

    public bool Exists(string fileName)
    {
        return true;
    }

    public string GetFullPath(string fileName)
    {
        return null;
    }

    public byte[] ReadAllBytes(string fileName)
    {
        return null;
    }

    public string ReadText(string fileName)
    {
        return null;
    }

    public void WriteAllBytes(string fileName, byte[] data)
    {
    }

    public void WriteText(string fileName, string text)
    {
    }
}
