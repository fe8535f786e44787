/*
 * Connection status values: Unknown by default, then Connected and Disconnected.
 */
namespace CyveZo.XPlatform.CloudCommonData
{
    public enum TAFSWConnectionStatus
    {
        Unknown,
        Connected,
        Disconnected,
    }
}
