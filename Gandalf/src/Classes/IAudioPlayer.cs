/*
 * Loads a sound by folder and file name, then plays it either synchronously or awaitably.
 */
using System.Threading.Tasks;

namespace Gandalf.Classes;

public interface IAudioPlayer
{
    void Load(string folder, string filename);
    void Play();
    Task PlayAsync();
}
