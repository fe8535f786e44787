namespace Gandalf.ViewModels
{
    /// <summary>
    /// Unified environment ids of the program scenarios the connectivity screen tells apart:
    /// the direct-audio-input / telecoil sound track programs and the mini microphone (the
    /// accessory spouse-mic program, 110).
    /// </summary>
    public enum GnProgramScenarios : uint
    {
        Telecoil = 20,
        SoundTrack = 21,
        IhaDaiSoundtrack = 22,
        MiniMic = 110,
    }
}
