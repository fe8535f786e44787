/*
 * Ear side used in cloud records; instrument sides other than left and right map to Mono.
 */
namespace CyveZo.App.Cloud
{
    public enum Earside
    {
        Left,
        Right,
        Mono,
    }
}
