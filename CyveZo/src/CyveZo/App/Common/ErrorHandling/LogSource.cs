namespace CyveZo.App.Common.ErrorHandling
{
    /// <summary>
    /// The area an error comes from. Callers may also pass a plain number cast to LogSource.
    /// </summary>
    public enum LogSource
    {
        Exception,
        KeyFromIp,
        GandalfADL,
        Ros
    }
}
