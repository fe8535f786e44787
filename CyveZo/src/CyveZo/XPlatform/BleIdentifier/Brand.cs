namespace CyveZo.XPlatform.BleIdentifier
{
    /// <summary>
    /// The brand an instrument reports in its advertisement (its brand byte).
    /// </summary>
    public enum Brand : byte
    {
        Unknown = 0
    }

    /// <summary>
    /// How the instrument is built, from the receiver configuration it advertises.
    /// </summary>
    public enum DeviceConfiguration : byte
    {
        ReceiverInEar = 0,
        BehindTheEar = 1,
        InTheEar = 2,
        Unknown = 255
    }
}
