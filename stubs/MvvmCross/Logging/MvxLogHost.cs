// Stand-in for MvvmCross: the logger host, fed by the logger factory that setup creates.
using System;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace MvvmCross.Logging
{
    public static class MvxLogHost
    {
        private static ILogger _default;

        /// <summary>The factory setup created; without one, loggers discard what they are given.</summary>
        public static ILoggerFactory LoggerFactory { get; set; }

        public static ILogger Default => _default ??= GetLog("Default");

        public static ILogger GetLog(string categoryName) =>
            LoggerFactory?.CreateLogger(categoryName) ?? NullLogger.Instance;

        public static ILogger<T> GetLog<T>() =>
            LoggerFactory != null ? new Logger<T>(LoggerFactory) : NullLogger<T>.Instance;

        internal static void Reset() => _default = null;
    }
}
