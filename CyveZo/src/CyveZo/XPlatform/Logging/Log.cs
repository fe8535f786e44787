using System;
using CyveZo.App.Common.Logging;

namespace CyveZo.XPlatform.Logging
{
    /// <summary>
    /// Short-hand writes to the app log on behalf of an object: the entry is logged under the
    /// object's type. GE writes an error.
    /// </summary>
    public static class Log
    {
        public static void GE(object source, string message)
        {
            LogProvider.LogManager.GetLogger(source?.GetType() ?? typeof(Log)).Error("{0}", message);
        }
    }
}
