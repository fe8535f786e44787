/*
 * Fans logging out to several log managers. GetLogger asks each manager for its logger for the
 * type and wraps them in a private logger that forwards every call, with the same arguments, to
 * each in turn. The manager list is fixed at construction. Each GetLogger call builds a new
 * wrapper and asks the managers again.
 */
using System;
using System.Linq;

namespace CyveZo.App.Common.Logging
{
    /// <summary>
    /// Hands every log line to the loggers of several log managers.
    /// </summary>
    public class MultipleLogManager : ILogManager
    {
        /// <summary>
        /// Holds no null entries and does not change after construction.
        /// </summary>
        private readonly ILogManager[] _managers;

        public MultipleLogManager(params ILogManager[] managers)
        {
            // A null array and null entries are dropped; with no managers left, loggers accept
            // calls and write nothing.
            _managers = (managers ?? new ILogManager[0]).Where(m => m != null).ToArray();
        }

        /// <summary>
        /// The order of the managers is the order in which lines are written.
        /// </summary>
        public ILogger GetLogger(Type type) => new MultipleLogger(_managers.Select(m => m.GetLogger(type)).ToArray());

        public ILogger GetLogger<T>() => GetLogger(typeof(T));

        private class MultipleLogger : ILogger
        {
            private readonly ILogger[] _loggers;

            public MultipleLogger(ILogger[] loggers)
            {
                // Held as given; the loggers themselves are not null-checked here.
                _loggers = loggers;
            }

            /// <summary>
            /// Writes in array order; nothing catches here, so an exception from one logger stops
            /// the rest.
            /// </summary>
            private void Each(Action<ILogger> write)
            {
                foreach (var logger in _loggers)
                    write(logger);
            }

            /// <summary>
            /// Every member forwards the same msg and the same args array to each logger.
            /// </summary>
            public void Trace(string msg, params object[] args) => Each(l => l.Trace(msg, args));
            public void Trace(Exception ex, string msg, params object[] args) => Each(l => l.Trace(ex, msg, args));
            public void Trace(IFormatProvider fmt, string msg, params object[] args) => Each(l => l.Trace(fmt, msg, args));
            public void Trace(Exception ex, IFormatProvider fmt, string msg, params object[] args) => Each(l => l.Trace(ex, fmt, msg, args));

            public void Debug(string msg, params object[] args) => Each(l => l.Debug(msg, args));
            public void Debug(Exception ex, string msg, params object[] args) => Each(l => l.Debug(ex, msg, args));
            public void Debug(IFormatProvider fmt, string msg, params object[] args) => Each(l => l.Debug(fmt, msg, args));
            public void Debug(Exception ex, IFormatProvider fmt, string msg, params object[] args) => Each(l => l.Debug(ex, fmt, msg, args));

            public void Info(string msg, params object[] args) => Each(l => l.Info(msg, args));
            public void Info(Exception ex, string msg, params object[] args) => Each(l => l.Info(ex, msg, args));
            public void Info(IFormatProvider fmt, string msg, params object[] args) => Each(l => l.Info(fmt, msg, args));
            public void Info(Exception ex, IFormatProvider fmt, string msg, params object[] args) => Each(l => l.Info(ex, fmt, msg, args));

            public void Warn(string msg, params object[] args) => Each(l => l.Warn(msg, args));
            public void Warn(Exception ex, string msg, params object[] args) => Each(l => l.Warn(ex, msg, args));
            public void Warn(IFormatProvider fmt, string msg, params object[] args) => Each(l => l.Warn(fmt, msg, args));
            public void Warn(Exception ex, IFormatProvider fmt, string msg, params object[] args) => Each(l => l.Warn(ex, fmt, msg, args));

            public void Error(string msg, params object[] args) => Each(l => l.Error(msg, args));
            public void Error(Exception ex, string msg, params object[] args) => Each(l => l.Error(ex, msg, args));
            public void Error(IFormatProvider fmt, string msg, params object[] args) => Each(l => l.Error(fmt, msg, args));
            public void Error(Exception ex, IFormatProvider fmt, string msg, params object[] args) => Each(l => l.Error(ex, fmt, msg, args));

            public void Fatal(string msg, params object[] args) => Each(l => l.Fatal(msg, args));
            public void Fatal(Exception ex, string msg, params object[] args) => Each(l => l.Fatal(ex, msg, args));
            public void Fatal(IFormatProvider fmt, string msg, params object[] args) => Each(l => l.Fatal(fmt, msg, args));
            public void Fatal(Exception ex, IFormatProvider fmt, string msg, params object[] args) => Each(l => l.Fatal(ex, fmt, msg, args));
        }
    }
}
