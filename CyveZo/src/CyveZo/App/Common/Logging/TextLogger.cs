/*
 * Turns log calls into single text lines and hands them to a subclass. Every public Trace, Debug,
 * Info, Warn, Error and Fatal overload funnels into the private Log. Log drops the call when its
 * level is below MinimumLevel or when MinimumLevel is Off. Otherwise it builds the line from the
 * local time, the upper-cased level, Name and the message from Format, adds the exception's text
 * when one is given, and calls the abstract Write. Format is public and static, so other code can
 * render messages the same way.
 */
using System;
using System.Globalization;

namespace CyveZo.App.Common.Logging
{
    /// <summary>
    /// Base for loggers that write formatted text lines: formats each call once and hands the
    /// line to <see cref="Write"/> when its level is enabled.
    /// </summary>
    public abstract class TextLogger : ILogger
    {
        /// <summary>
        /// Neither argument is checked; a null name just shows up as an empty name in every line.
        /// </summary>
        protected TextLogger(string name, LogLevel minimumLevel)
        {
            Name = name;
            MinimumLevel = minimumLevel;
        }

        public string Name { get; }

        /// <summary>
        /// Settable and read on every call, so a change takes effect from the next message on.
        /// </summary>
        public LogLevel MinimumLevel { get; set; }

        /// <summary>
        /// Receives only lines whose level passed the filter; when an exception is attached, the
        /// line spans several lines of text.
        /// </summary>
        protected abstract void Write(LogLevel level, string line);

        public static string Format(IFormatProvider fmt, string msg, object[] args)
        {
            // A null message gives an empty body. With no arguments the message is returned
            // untouched, so braces in it need no escaping.
            if (msg == null)
                return string.Empty;
            if (args == null || args.Length == 0)
                return msg;
            try
            {
                return string.Format(fmt ?? CultureInfo.InvariantCulture, msg, args);
            }
            catch (FormatException)
            {
                // A malformed template or a placeholder beyond the arguments is not fatal: "Got
                // {0} of {1}" with the single argument 3 becomes "Got {0} of {1} 3".
                return msg + " " + string.Join(", ", args);
            }
        }

        private void Log(LogLevel level, Exception ex, IFormatProvider fmt, string msg, object[] args)
        {
            // The comparison relies on the order of LogLevel's members; Off is tested on its own,
            // so it silences everything wherever it sits in that order.
            if (level < MinimumLevel || MinimumLevel == LogLevel.Off)
                return;

            // The outer line uses the invariant culture, so the millisecond timestamp reads the
            // same everywhere, while the message itself uses the caller's provider; a Warn call
            // yields "... [WARN] Name: text".
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}",
                DateTime.Now, level.ToString().ToUpperInvariant(), Name, Format(fmt, msg, args));
            if (ex != null)
                line += Environment.NewLine + ex;
            Write(level, line);
        }

        /// <summary>
        /// Overloads without a provider pass null, so their arguments are formatted with the
        /// invariant culture.
        /// </summary>
        public void Trace(string msg, params object[] args) => Log(LogLevel.Trace, null, null, msg, args);
        public void Trace(Exception ex, string msg, params object[] args) => Log(LogLevel.Trace, ex, null, msg, args);
        public void Trace(IFormatProvider fmt, string msg, params object[] args) => Log(LogLevel.Trace, null, fmt, msg, args);
        public void Trace(Exception ex, IFormatProvider fmt, string msg, params object[] args) => Log(LogLevel.Trace, ex, fmt, msg, args);

        public void Debug(string msg, params object[] args) => Log(LogLevel.Debug, null, null, msg, args);
        public void Debug(Exception ex, string msg, params object[] args) => Log(LogLevel.Debug, ex, null, msg, args);
        public void Debug(IFormatProvider fmt, string msg, params object[] args) => Log(LogLevel.Debug, null, fmt, msg, args);
        public void Debug(Exception ex, IFormatProvider fmt, string msg, params object[] args) => Log(LogLevel.Debug, ex, fmt, msg, args);

        public void Info(string msg, params object[] args) => Log(LogLevel.Info, null, null, msg, args);
        public void Info(Exception ex, string msg, params object[] args) => Log(LogLevel.Info, ex, null, msg, args);
        public void Info(IFormatProvider fmt, string msg, params object[] args) => Log(LogLevel.Info, null, fmt, msg, args);
        public void Info(Exception ex, IFormatProvider fmt, string msg, params object[] args) => Log(LogLevel.Info, ex, fmt, msg, args);

        public void Warn(string msg, params object[] args) => Log(LogLevel.Warn, null, null, msg, args);
        public void Warn(Exception ex, string msg, params object[] args) => Log(LogLevel.Warn, ex, null, msg, args);
        public void Warn(IFormatProvider fmt, string msg, params object[] args) => Log(LogLevel.Warn, null, fmt, msg, args);
        public void Warn(Exception ex, IFormatProvider fmt, string msg, params object[] args) => Log(LogLevel.Warn, ex, fmt, msg, args);

        public void Error(string msg, params object[] args) => Log(LogLevel.Error, null, null, msg, args);
        public void Error(Exception ex, string msg, params object[] args) => Log(LogLevel.Error, ex, null, msg, args);
        public void Error(IFormatProvider fmt, string msg, params object[] args) => Log(LogLevel.Error, null, fmt, msg, args);
        public void Error(Exception ex, IFormatProvider fmt, string msg, params object[] args) => Log(LogLevel.Error, ex, fmt, msg, args);

        public void Fatal(string msg, params object[] args) => Log(LogLevel.Fatal, null, null, msg, args);
        public void Fatal(Exception ex, string msg, params object[] args) => Log(LogLevel.Fatal, ex, null, msg, args);
        public void Fatal(IFormatProvider fmt, string msg, params object[] args) => Log(LogLevel.Fatal, null, fmt, msg, args);
        public void Fatal(Exception ex, IFormatProvider fmt, string msg, params object[] args) => Log(LogLevel.Fatal, ex, fmt, msg, args);
    }
}
