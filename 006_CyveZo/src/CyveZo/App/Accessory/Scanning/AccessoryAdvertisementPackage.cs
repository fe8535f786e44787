namespace CyveZo.App.Accessory.Scanning
{
    public class AccessoryAdvertisementPackage
    {
    }
}
