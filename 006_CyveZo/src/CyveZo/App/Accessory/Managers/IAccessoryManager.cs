namespace CyveZo.App.Accessory.Managers
{
    public interface IAccessoryManager
    {
    }
}
