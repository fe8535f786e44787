namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Device history records (DHR) of the hearing instruments.
    /// </summary>
    public interface ICloudDhr
    {
    }
}
