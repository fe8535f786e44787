namespace CyveZo.App.Accessory.DataModels
{
    public class AccessorySettings
    {
    }
}
