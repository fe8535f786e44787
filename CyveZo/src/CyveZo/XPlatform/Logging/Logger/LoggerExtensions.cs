/*
 * Formatting helpers over ILogger. They check the per-level flag first, and only then build the
 * text with the invariant culture and hand it to WriteLog, so disabled levels cost no formatting.
 */
using System;
using System.Globalization;

namespace CyveZo.XPlatform.Logging.Logger
{
    /// <summary>
    /// Formatted writes for the cross-platform loggers; the text is only built when the level is
    /// enabled.
    /// </summary>
    public static class LoggerExtensions
    {
        public static void Log(this ILogger logger, LogLevel level, string format, params object[] args)
        {
            // A null logger is ignored, so callers can pass an optional logger without checking it
            // first.
            if (logger == null || !IsEnabled(logger, level))
                return;
            // With no args, the format is sent as it is and its braces are left alone; with args,
            // Log(l, Info, "{0} ms", 5) writes "5 ms".
            logger.WriteLog(level, args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void Log(this ILogger logger, LogLevel level, Exception ex, string format, params object[] args)
        {
            if (logger == null || !IsEnabled(logger, level))
                return;
            logger.WriteLog(level, ex, args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static bool IsEnabled(this ILogger logger, LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Trace: return logger.IsTraceEnabled;
                case LogLevel.Debug: return logger.IsDebugEnabled;
                case LogLevel.Info: return logger.IsInfoEnabled;
                case LogLevel.Warn: return logger.IsWarnEnabled;
                case LogLevel.Error: return logger.IsErrorEnabled;
                case LogLevel.Fatal: return logger.IsFatalEnabled;
                // Any level without a case, such as an out-of-range value, counts as disabled, so
                // nothing is written.
                default: return false;
            }
        }
    }
}
