namespace Gandalf.Droid.Platform.OpenTokAudioDriver
{
    /// <summary>
    /// Whether a Bluetooth headset is connected for the call audio
    /// </summary>
    public enum BluetoothState
    {
        Disconnected,
        Connected,
    }
}
