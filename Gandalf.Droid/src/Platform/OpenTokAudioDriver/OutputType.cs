namespace Gandalf.Droid.Platform.OpenTokAudioDriver
{

    /// <summary>
    /// Enum for the audio io channels
    /// </summary>
    public enum OutputType
    {
        /// <summary>
        /// SpeakerPhone type
        /// </summary>
        SpeakerPhone, 
        /// <summary>
        /// Ear piece type
        /// </summary>
        EarPiece,
        /// <summary>
        /// Head phones type
        /// </summary>
        HeadPhones,
        /// <summary>
        /// Bluetooth type
        /// </summary>
        Bluetooth,
    }
}
