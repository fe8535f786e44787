using CyveZo.App.Common.SimpleLogging;

namespace CyveZo.App.Common.Logging
{
    /// <summary>
    /// The process-wide log manager. The platform replaces it at start (e.g. with its NLog
    /// manager); until then lines go to the trace listeners.
    /// </summary>
    public static class LogProvider
    {
        private static ILogManager _logManager = new TraceLogManager();

        public static ILogManager LogManager
        {
            get => _logManager;
            set => _logManager = value ?? new TraceLogManager();
        }
    }
}
