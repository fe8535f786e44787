namespace CyveZo.XPlatform.Logging
{
    /// <summary>
    /// Log level of the cross-platform libraries. A level enables itself and every level before
    /// it (more severe); Off enables none.
    /// </summary>
    public enum LogLevel
    {
        Off,
        Fatal,
        Error,
        Warn,
        Info,
        Debug,
        Trace
    }
}
