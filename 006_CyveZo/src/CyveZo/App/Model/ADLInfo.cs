namespace CyveZo.App.Model
{
    /// <summary>
    /// Usage (activities of daily living) data logged by a hearing instrument, and when it was
    /// read.
    /// </summary>
    public class ADLInfo
    {
        public byte[] ADLData { get; set; }

        public long Timestamp { get; set; }
    }
}
