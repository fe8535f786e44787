/*
 * Writes errors to the shared logger, choosing the log level from the message level and prefixing
 * the source in brackets.
 */
using System;
using CyveZo.App.Common.Logging;

namespace CyveZo.App.Common.ErrorHandling
{
    /// <summary>
    /// Reports errors: writes each one to the log with its source, at the log level that matches
    /// its message level.
    /// </summary>
    public class LogManager
    {
        /// <summary>
        /// One logger shared by all instances, taken from the log provider once for the type.
        /// </summary>
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<LogManager>();

        public void PresentException(Exception exception, MessageLevel level, LogSource source)
        {
            // Logs the exception's own message; a null exception gives a null message.
            LogError(exception, level, source, exception?.Message);
        }

        public void LogError(Exception exception, MessageLevel level, LogSource source, string message)
        {
            // Info, Warning and Exit map to Info, Warn and Fatal; every other level logs as Error.
            switch (level)
            {
                case MessageLevel.Info:
                    // Source and message fill {0} and {1}; e.g. source S and message M give "[S]
                    // M".
                    Logger.Info(exception, "[{0}] {1}", source, message);
                    break;
                case MessageLevel.Warning:
                    Logger.Warn(exception, "[{0}] {1}", source, message);
                    break;
                case MessageLevel.Exit:
                    Logger.Fatal(exception, "[{0}] {1}", source, message);
                    break;
                default:
                    Logger.Error(exception, "[{0}] {1}", source, message);
                    break;
            }
        }
    }
}
