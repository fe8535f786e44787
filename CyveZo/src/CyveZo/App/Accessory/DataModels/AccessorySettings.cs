namespace CyveZo.App.Accessory.DataModels
{
    /// <summary>
    /// The settings of an accessory, decoded from its settings bytes. A setting the accessory
    /// does not have is null.
    /// </summary>
    public class AccessorySettings
    {
        public string DeviceName { get; set; }

        public bool? StereoEnabled { get; set; }

        public bool? EncryptionEnabled { get; set; }

        public string BroadcastCode { get; set; }

        public int? Volume { get; set; }

        public int? SoundDelay { get; set; }
    }
}
