namespace CyveZo.App.Accessory.Scanning
{
    public interface IAccessoryScanManager
    {
    }
}
