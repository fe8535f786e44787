/*
 * Counts nested acquire calls so that only the first AcquireMode saves the current audio mode and
 * switches to in-communication, and only the matching last ReleaseMode restores it.
 */
using Android.Media;
using static Android.Media.AudioManager;

namespace Gandalf.Droid.Platform.OpenTokAudioDriver
{
  public class AudioManagerMode
  {
    private Mode _oldMode;
    private Mode _acquire;

    public AudioManagerMode()
    {
      _oldMode = Mode.Normal;
      _acquire = Mode.Normal;
    }

    public void AcquireMode(AudioManager audioManager)
    {
      // The Mode-typed field serves as the nesting count, starting at Normal.
      if (_acquire++ != Mode.Normal)
        return;

      _oldMode = audioManager.Mode;
      audioManager.Mode = Mode.InCommunication;
    }

    public void ReleaseMode(AudioManager audioManager)
    {
      if (--_acquire != Mode.Normal)
        return;
      audioManager.Mode = _oldMode;
    }
  }
}
