/*
 * Kinds of client device: mobile phone or watch.
 */
namespace CyveZo.App.Cloud
{
    public enum DeviceType
    {
        Mobile,
        Watch,
    }
}
