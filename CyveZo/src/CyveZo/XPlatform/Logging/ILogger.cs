/*
 * Logging contracts for the cross-platform libraries. A factory hands out named loggers, and each
 * logger exposes its level, a per-level enabled check, per-level writes with or without an
 * exception, and a WriteLog that takes the level as an argument.
 */
using System;

namespace CyveZo.XPlatform.Logging
{
    /// <summary>
    /// The logger the cross-platform libraries write to.
    /// </summary>
    public interface ILogger
    {
        LogLevel LogLevel { get; }

        bool IsTraceEnabled { get; }
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }

        void Trace(string message);
        void Trace(Exception ex, string message);
        void Debug(string message);
        void Debug(Exception ex, string message);
        void Info(string message);
        void Info(Exception ex, string message);
        void Warn(string message);
        void Warn(Exception ex, string message);
        void Error(string message);
        void Error(Exception ex, string message);
        void Fatal(string message);
        void Fatal(Exception ex, string message);

        /// <summary>
        /// LoggerExtensions.Log calls this only after IsEnabled passes for the level, and passes
        /// text that is already formatted.
        /// </summary>
        void WriteLog(LogLevel logLevel, string message);
        void WriteLog(LogLevel logLevel, Exception ex, string message);
    }

    /// <summary>
    /// Creates the named loggers of the cross-platform libraries.
    /// </summary>
    public interface ILoggerFactory
    {
        LogLevel LogLevel { get; set; }

        ILogger CreateLogger(string loggerName);
    }
}
