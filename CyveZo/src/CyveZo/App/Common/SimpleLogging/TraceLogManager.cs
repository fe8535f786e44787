using System;

using CyveZo.App.Common.Logging;

namespace CyveZo.App.Common.SimpleLogging
{
    /// <summary>
    /// The log manager in force before the platform sets its own: writes every line to the
    /// System.Diagnostics trace listeners.
    /// </summary>
    public class TraceLogManager : ILogManager
    {
        public LogLevel MinimumLevel { get; set; } = LogLevel.Trace;

        public ILogger GetLogger(Type type) => new TraceLogger(type?.FullName, MinimumLevel);

        public ILogger GetLogger<T>() => GetLogger(typeof(T));

        private class TraceLogger : TextLogger
        {
            public TraceLogger(string name, LogLevel minimumLevel) : base(name, minimumLevel)
            {
            }

            protected override void Write(LogLevel level, string line)
            {
                System.Diagnostics.Trace.WriteLine(line);
            }
        }
    }
}
