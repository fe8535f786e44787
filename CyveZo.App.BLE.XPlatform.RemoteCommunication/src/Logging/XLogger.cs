/*
 * Adapts the CyveZo.XPlatform ILogger interface onto a Common.Logging logger that the factory
 * passes in. Each write sends the format "{0}, {1}" with this logger's name and the message. For
 * example, name "Scan" and message "started" come out as "Scan, started", so one shared sink can
 * still tell its sources apart. The level properties read the owning factory's LogLevel each time
 * they are used. Changing the level on the factory therefore affects loggers that already exist.
 * The write methods never consult those properties.
 */
using System;

using CyveZo.XPlatform.Logging;

namespace CyveZo.App.BLE.XPlatform.RemoteCommunication.Logging
{
    public class XLogger : ILogger
    {

        /// <summary>
        /// The factory that created this logger; it supplies the level that every Is*Enabled
        /// property reads.
        /// </summary>
        private XLoggerFactory owner;
        private string logName;
        /// <summary>
        /// The Common.Logging sink that receives the formatted text; XLoggerFactory passes the same
        /// static instance to every logger it creates.
        /// </summary>
        private Common.Logging.ILogger logger;

        public XLogger(XLoggerFactory owner, string logName, Common.Logging.ILogger logger)
        {
            this.owner = owner;
            this.logName = logName;
            this.logger = logger;
        }

        public LogLevel LogLevel => owner.LogLevel;

        /// <summary>
        /// Off is excluded before the comparison, so Off disables every flag whatever its position
        /// in the enum ordering.
        /// </summary>
        public bool IsDebugEnabled => owner.LogLevel != LogLevel.Off &&
            owner.LogLevel >= LogLevel.Debug;

        public bool IsErrorEnabled => owner.LogLevel != LogLevel.Off &&
            owner.LogLevel >= LogLevel.Error;

        public bool IsFatalEnabled => owner.LogLevel != LogLevel.Off &&
            owner.LogLevel >= LogLevel.Fatal;

        public bool IsInfoEnabled => owner.LogLevel != LogLevel.Off &&
            owner.LogLevel >= LogLevel.Info;

        public bool IsTraceEnabled => owner.LogLevel != LogLevel.Off &&
            owner.LogLevel >= LogLevel.Trace;

        public bool IsWarnEnabled => owner.LogLevel != LogLevel.Off &&
            owner.LogLevel >= LogLevel.Warn;

        public void Debug(string message)
        {
            this.logger.Debug("{0}, {1}", this.logName, message);
        }

        public void Debug(Exception ex, string message)
        {
            this.logger.Debug(ex, "{0}, {1}", this.logName, message);
        }

        public void Error(string message)
        {
            this.logger.Error("{0}, {1}", this.logName, message);
        }

        public void Error(Exception ex, string message)
        {
            this.logger.Error(ex, "{0}, {1}", this.logName, message);
        }

        public void Fatal(string message)
        {
            this.logger.Fatal("{0}, {1}", this.logName, message);
        }

        public void Fatal(Exception ex, string message)
        {
            this.logger.Fatal(ex, "{0}, {1}", this.logName, message);
        }

        public void Info(string message)
        {
            this.logger.Info("{0}, {1}", this.logName, message);
        }

        public void Info(Exception ex, string message)
        {
            this.logger.Info(ex, "{0}, {1}", this.logName, message);
        }

        public void Trace(string message)
        {
            this.logger.Trace("{0}, {1}", this.logName, message);
        }

        public void Trace(Exception ex, string message)
        {
            this.logger.Trace(ex, "{0}, {1}", this.logName, message);
        }

        public void Warn(string message)
        {
            this.logger.Warn("{0}, {1}", this.logName, message);
        }

        public void Warn(Exception ex, string message)
        {
            this.logger.Warn(ex, "{0}, {1}", this.logName, message);
        }

        /// <summary>
        /// Maps a level to the matching write method; a level without a case, such as Off, writes
        /// nothing and raises no error.
        /// </summary>
        public void WriteLog(LogLevel logLevel, string message)
        {
            switch (logLevel)
            {
                case LogLevel.Debug: Debug(message); break;
                case LogLevel.Trace: Trace(message); break;
                case LogLevel.Info: Info(message); break;
                case LogLevel.Warn: Warn(message); break;
                case LogLevel.Error: Error(message); break;
                case LogLevel.Fatal: Fatal(message); break;
            }
        }

        /// <summary>
        /// Same mapping as the overload above, but also hands the exception to the sink; unmatched
        /// levels are silently dropped here too.
        /// </summary>
        public void WriteLog(LogLevel logLevel, Exception ex, string message)
        {
            switch (logLevel)
            {
                case LogLevel.Debug: Debug(ex, message); break;
                case LogLevel.Trace: Trace(ex, message); break;
                case LogLevel.Info: Info(ex, message); break;
                case LogLevel.Warn: Warn(ex, message); break;
                case LogLevel.Error: Error(ex, message); break;
                case LogLevel.Fatal: Fatal(ex, message); break;
            }
        }
    }
}
