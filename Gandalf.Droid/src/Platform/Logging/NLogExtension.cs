/*
 * Maps the app's own log levels one to one onto NLog levels so app settings can become NLog rules;
 * any value outside the listed cases maps to Off.
 */
using CyveZo.App.Common.Logging;
using NLog;
using LogLevel = NLog.LogLevel;

namespace Gandalf.Droid.Platform.Logging
{
    internal static class NLogExtension
    {
        public static LogLevel ToNLogLevel(this CyveZo.App.Common.Logging.LogLevel level)
        {
            switch (level)
            {
                case CyveZo.App.Common.Logging.LogLevel.Off:
                    return LogLevel.Off;
                case CyveZo.App.Common.Logging.LogLevel.Trace:
                    return LogLevel.Trace;
                case CyveZo.App.Common.Logging.LogLevel.Debug:
                    return LogLevel.Debug;
                case CyveZo.App.Common.Logging.LogLevel.Info:
                    return LogLevel.Info;
                case CyveZo.App.Common.Logging.LogLevel.Warn:
                    return LogLevel.Warn;
                case CyveZo.App.Common.Logging.LogLevel.Error:
                    return LogLevel.Error;
                case CyveZo.App.Common.Logging.LogLevel.Fatal:
                    return LogLevel.Fatal;
                // As the lower bound of a rule, Off lies above Fatal, so a rule built from an
                // unknown level lets nothing through.
                default:
                    return LogLevel.Off;
            }
        }
    }
}
