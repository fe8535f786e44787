/*
 * Phone operating system, with Unknown as the zero default.
 */
namespace CyveZo.XPlatform.CloudCommonData
{
    public enum Platform
    {
        Unknown,
        Android,
        iOS,
    }
}
