/*
 * One shared logger for the namespace's internal code, created once at type initialization.
 */
namespace MvvmCross.Plugin.Location
{
    internal static class MvxPluginLog
    {
        internal static Microsoft.Extensions.Logging.ILogger Instance { get; } = MvvmCross.Logging.MvxLogHost.GetLog(
            "MvxPlugin.Location");
    }
}
