/*
 * Logging contract with six levels, from Trace to Fatal, each offered in four forms: plain, with
 * an exception, with a format provider, and with both. MultipleLogManager's logger forwards every
 * form unchanged, and the error reporter uses the exception form. Implementations receive the
 * message template and its arguments separately.
 */
using System;

namespace CyveZo.App.Common.Logging
{
    /// <summary>
    /// A named logger. Messages are format strings with positional arguments ({0}, {1} ...).
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// The args fill the positional placeholders in msg.
        /// </summary>
        void Trace(string msg, params object[] args);
        void Trace(Exception ex, string msg, params object[] args);
        /// <summary>
        /// The format provider governs culture-specific formatting of the arguments.
        /// </summary>
        void Trace(IFormatProvider fmt, string msg, params object[] args);
        void Trace(Exception ex, IFormatProvider fmt, string msg, params object[] args);

        void Debug(string msg, params object[] args);
        void Debug(Exception ex, string msg, params object[] args);
        void Debug(IFormatProvider fmt, string msg, params object[] args);
        void Debug(Exception ex, IFormatProvider fmt, string msg, params object[] args);

        void Info(string msg, params object[] args);
        void Info(Exception ex, string msg, params object[] args);
        void Info(IFormatProvider fmt, string msg, params object[] args);
        void Info(Exception ex, IFormatProvider fmt, string msg, params object[] args);

        void Warn(string msg, params object[] args);
        void Warn(Exception ex, string msg, params object[] args);
        void Warn(IFormatProvider fmt, string msg, params object[] args);
        void Warn(Exception ex, IFormatProvider fmt, string msg, params object[] args);

        void Error(string msg, params object[] args);
        void Error(Exception ex, string msg, params object[] args);
        void Error(IFormatProvider fmt, string msg, params object[] args);
        void Error(Exception ex, IFormatProvider fmt, string msg, params object[] args);

        /// <summary>
        /// The error reporter logs Exit messages at this level.
        /// </summary>
        void Fatal(string msg, params object[] args);
        void Fatal(Exception ex, string msg, params object[] args);
        void Fatal(IFormatProvider fmt, string msg, params object[] args);
        void Fatal(Exception ex, IFormatProvider fmt, string msg, params object[] args);
    }
}
