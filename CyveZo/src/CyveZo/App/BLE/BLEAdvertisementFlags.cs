namespace CyveZo.App.BLE
{
    /// <summary>
    /// The advertisement's flags byte, and whether the device accepts connections.
    /// </summary>
    public class BLEAdvertisementFlags
    {
        public BLEAdvertisementFlags()
        {
        }

        public BLEAdvertisementFlags(int flags)
        {
            Flags = flags;
        }

        public int Flags { get; set; }

        public bool LimitedDiscoverable => (Flags & 0x01) != 0;

        public bool GeneralDiscoverable => (Flags & 0x02) != 0;

        public bool IsConnectable { get; set; }
    }
}
