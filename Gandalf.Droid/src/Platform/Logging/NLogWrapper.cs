/*
 * Implements the app's logging interface by forwarding each call to a single NLog logger. Each
 * level has four overloads, with or without an exception and with or without a format provider.
 * Each overload maps to the NLog method of the same shape and passes the message and arguments
 * through Wrap. NLog does the level check and the formatting, so a message below the currently
 * enabled level is discarded inside NLog.
 */
using System;
using CyveZo.App.Common.Logging;

namespace Gandalf.Droid.Platform.Logging
{
    internal class NLogWrapper : ILogger
    {
        /// <summary>
        /// Set once by the constructor; NLogManager creates a new wrapper for every GetLogger call.
        /// </summary>
        private NLog.ILogger logger;


        public NLogWrapper(NLog.ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Returns the argument array unchanged, so arguments reach NLog exactly as the caller
        /// passed them; passing the array itself fills NLog's params parameter rather than becoming
        /// a single argument.
        /// </summary>
        object[] Wrap(object[] o)
        {
            return o;
        }
        /// <summary>
        /// msg is handed to NLog as its message template, so placeholders such as {0} are filled
        /// from args.
        /// </summary>
        public void Debug(string msg, params object[] args)
        {
            logger.Debug(msg, Wrap(args));
        }

        /// <summary>
        /// The exception goes to NLog separately from the message, so layouts can render it,
        /// including its stack trace.
        /// </summary>
        public void Debug(Exception ex, string msg, params object[] args)
        {
            logger.Debug(ex, msg, Wrap(args));
        }

        /// <summary>
        /// The provider controls how NLog renders the arguments, for example culture-specific
        /// number and date formatting.
        /// </summary>
        public void Debug(IFormatProvider fmt, string msg, params object[] args)
        {
            logger.Debug(fmt, msg, Wrap(args));
        }

        public void Debug(Exception ex, IFormatProvider fmt, string msg, params object[] args)
        {
            logger.Debug(ex, fmt, msg, Wrap(args));
        }

        public void Error(string msg, params object[] args)
        {
            logger.Error(msg, Wrap(args));
        }

        public void Error(Exception ex, string msg, params object[] args)
        {
            logger.Error(ex, msg, Wrap(args));
        }

        public void Error(IFormatProvider fmt, string msg, params object[] args)
        {
            logger.Error(fmt, msg, Wrap(args));
        }

        public void Error(Exception ex, IFormatProvider fmt, string msg, params object[] args)
        {
            logger.Error(ex, fmt, msg, Wrap(args));
        }

        public void Fatal(string msg, params object[] args)
        {
            logger.Fatal(msg, Wrap(args));
        }

        public void Fatal(Exception ex, string msg, params object[] args)
        {
            logger.Fatal(ex, msg, Wrap(args));
        }

        public void Fatal(IFormatProvider fmt, string msg, params object[] args)
        {
            logger.Fatal(fmt, msg, Wrap(args));
        }

        public void Fatal(Exception ex, IFormatProvider fmt, string msg, params object[] args)
        {
            logger.Fatal(ex, fmt, msg, Wrap(args));
        }

        public void Info(string msg, params object[] args)
        {
            logger.Info(msg, Wrap(args));
        }

        public void Info(Exception ex, string msg, params object[] args)
        {
            logger.Info(ex, msg, Wrap(args));
        }

        public void Info(IFormatProvider fmt, string msg, params object[] args)
        {
            logger.Info(fmt, msg, Wrap(args));
        }

        public void Info(Exception ex, IFormatProvider fmt, string msg, params object[] args)
        {
            logger.Info(ex, fmt, msg, Wrap(args));
        }

        public void Trace(string msg, params object[] args)
        {
            logger.Trace(msg, Wrap(args));
        }

        public void Trace(Exception ex, string msg, params object[] args)
        {
            logger.Trace(ex, msg, Wrap(args));
        }

        public void Trace(IFormatProvider fmt, string msg, params object[] args)
        {
            logger.Trace(fmt, msg, Wrap(args));
        }

        public void Trace(Exception ex, IFormatProvider fmt, string msg, params object[] args)
        {
            logger.Trace(ex, fmt, msg, Wrap(args));
        }

        public void Warn(string msg, params object[] args)
        {
            logger.Warn(msg, Wrap(args));
        }

        public void Warn(Exception ex, string msg, params object[] args)
        {
            logger.Warn(ex, msg, Wrap(args));
        }

        public void Warn(IFormatProvider fmt, string msg, params object[] args)
        {
            logger.Warn(fmt, msg, Wrap(args));
        }

        public void Warn(Exception ex, IFormatProvider fmt, string msg, params object[] args)
        {
            logger.Warn(ex, fmt, msg, Wrap(args));
        }
    }
}
