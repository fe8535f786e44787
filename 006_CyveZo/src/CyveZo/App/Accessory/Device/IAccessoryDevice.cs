namespace CyveZo.App.Accessory.Device
{
    public interface IAccessoryDevice
    {
    }
}
