/*
 * Holds the last seen stream volume, audio focus state and output type.
 */
namespace Gandalf.Droid.Platform.OpenTokAudioDriver
{
  public class AudioState
  {
    public int LastStreamVolume { get; set; }

    public int LastKnownFocusState { get; set; }

    public OutputType LastOutputType { get; set; }
  }
}
