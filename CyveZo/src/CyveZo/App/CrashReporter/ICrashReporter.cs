using System;

namespace CyveZo.App.CrashReporter
{
    /// <summary>
    /// Sends errors the app caught, but wants known, to the crash reporting service.
    /// </summary>
    public interface ICrashReporter
    {
        void Report(Exception exception);
    }
}
