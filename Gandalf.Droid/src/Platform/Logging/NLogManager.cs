/*
 * Hands out app loggers backed by NLog, naming each NLog logger after the type's full name so
 * rules match the namespace-qualified name.
 */
using System;
using CyveZo.App.Common.Logging;
using NLogger = NLog;

namespace Gandalf.Droid.Platform.Logging
{
    public class NLogManager : ILogManager
    {
        public ILogger GetLogger(Type type)
        {
            return new NLogWrapper(NLogger.LogManager.GetLogger(type.FullName));
        }

        public ILogger GetLogger<T>()
        {
            return new NLogWrapper(NLogger.LogManager.GetLogger(typeof(T).FullName));
        }
    }
}
