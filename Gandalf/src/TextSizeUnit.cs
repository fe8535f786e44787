/*
 * Pixel is zero, so an unset size unit means pixels.
 */
namespace Gandalf
{
    public enum TextSizeUnit
    {
        Pixel,
        DeviceIndependentPoints
    }
}
