namespace CyveZo.App.Cloud
{
    /// <summary>
    /// The details of a remote update: the hearing care professional's message and its status.
    /// </summary>
    public class RFXDataInfo
    {
        public string ID { get; set; }

        public string DispenserMsg { get; set; }

        public RSRStatus Status { get; set; }
    }
}
