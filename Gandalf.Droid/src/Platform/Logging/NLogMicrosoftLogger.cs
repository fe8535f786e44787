/*
 * Adapts NLog to the Microsoft.Extensions.Logging ILogger interface, so code written against that
 * abstraction writes through the same NLog configuration. The non-generic logger wraps an NLog
 * logger chosen by category name, maps each Microsoft level to the nearest NLog method and answers
 * IsEnabled from NLog's per-level flags. The generic subclass only supplies the category from its
 * type argument.
 */
using System;
using Microsoft.Extensions.Logging;
using NLogLogLevel = NLog.LogLevel;

namespace Gandalf.Droid.Platform.Logging
{
    //The generic type payload <T> is used by the logger to figure out the type that rolls the logs, and can be used to filter the logs by type, or other type inheretence
    public class NLogMicrosoftLogger<T> : NLogMicrosoftLogger, ILogger<T>
    {
        /// <summary>
        /// Uses the short type name, not the full name NLogManager uses, so the same class logs
        /// under different NLog logger names depending on which route created the logger.
        /// </summary>
        public NLogMicrosoftLogger() : base(typeof(T).Name)
        {

        }
    }

    public class NLogMicrosoftLogger : ILogger
    {
        private NLog.ILogger Logger { get; }

        public NLogMicrosoftLogger(string categoryName)
        {
            Logger = NLog.LogManager.GetLogger(categoryName);
        }

        /// <summary>
        /// The message text always comes from formatter, but the exception is passed to NLog only
        /// from Information upwards, so at Trace and Debug it is lost unless the formatter includes
        /// it; None is written at Info.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {

            if (logLevel == LogLevel.Trace)
            {
                Logger.Trace(formatter(state, exception));
            }
            else if (logLevel == LogLevel.Debug)
            {
                Logger.Debug(formatter(state, exception));
            }
            else if (logLevel == LogLevel.Information)
            {
                Logger.Info(exception, formatter(state, exception));
            }
            else if (logLevel == LogLevel.Warning)
            {
                Logger.Warn(exception, formatter(state, exception));
            }
            else if (logLevel == LogLevel.Error)
            {
                Logger.Error(exception, formatter(state, exception));
            }
            else if (logLevel == LogLevel.Critical)
            {
                Logger.Fatal(exception, formatter(state, exception));
            }
            else if (logLevel == LogLevel.None)
            {
                Logger.Info(formatter(state, exception));
            }

        }

        /// <summary>
        /// None reports false, and a value outside the known levels throws
        /// InvalidOperationException.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel)
        {
            if (logLevel == LogLevel.Trace)
            {
                return Logger.IsTraceEnabled;
            }

            if (logLevel == LogLevel.Debug)
            {
                return Logger.IsDebugEnabled;
            }

            if (logLevel == LogLevel.Information)
            {
                return Logger.IsInfoEnabled;
            }

            if (logLevel == LogLevel.Warning)
            {
                return Logger.IsWarnEnabled;
            }

            if (logLevel == LogLevel.Error)
            {
                return Logger.IsErrorEnabled;
            }

            if (logLevel == LogLevel.Critical)
            {
                return Logger.IsFatalEnabled;
            }

            if (logLevel == LogLevel.None)
            {
                return false;
            }

            throw new InvalidOperationException("Unhandled type of LogLevel");
        }

        /// <summary>
        /// Scopes are not tracked; the returned object does nothing when disposed.
        /// </summary>
        public IDisposable BeginScope<TState>(TState state)
        {
            return new DisposableStub();
        }
    }

    internal class DisposableStub : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
