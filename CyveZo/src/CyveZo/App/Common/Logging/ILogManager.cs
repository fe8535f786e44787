using System;

namespace CyveZo.App.Common.Logging
{
    /// <summary>
    /// Hands out loggers named after the type that logs.
    /// </summary>
    public interface ILogManager
    {
        ILogger GetLogger(Type type);

        ILogger GetLogger<T>();
    }
}
