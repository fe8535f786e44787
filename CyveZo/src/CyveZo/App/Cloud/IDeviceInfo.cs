namespace CyveZo.App.Cloud
{
    /// <summary>
    /// The phone the app runs on, as registered with the cloud.
    /// </summary>
    public interface IDeviceInfo
    {
        string UniqueDeviceId { get; }
        DeviceType DeviceType { get; }
        string Model { get; }
        string PNSHandle { get; set; }
        string OSVersion { get; }
        string Manufacturer { get; }
        string UILanguage { get; }
        string AppPackageName { get; }
        string AppVersion { get; }
        bool IsVOIPNotificationEnabled { get; }
        string VOIPPNSHandle { get; }
    }
}
