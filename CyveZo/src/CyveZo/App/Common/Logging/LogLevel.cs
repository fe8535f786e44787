namespace CyveZo.App.Common.Logging
{
    /// <summary>
    /// Severity of a log line, lowest first; Off logs nothing.
    /// </summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        Off
    }
}
