namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Activities of daily living (ADL) data logged by the hearing instruments.
    /// </summary>
    public interface ICloudAdl
    {
    }
}
