namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Transducer (receiver) details of the user's hearing instruments.
    /// </summary>
    public interface ICloudTransducer
    {
    }
}
