namespace CyveZo.App.Accessory.Scanning
{
    public class ScanningDeviceEventArgs
    {
    }
}
