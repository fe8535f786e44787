/*
 * Sends the tracking library's debug output to the app log at Trace level: each WriteLine overload
 * passes its text or format straight to the logger. Both Assert overloads ignore their input.
 */
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking;

namespace Gandalf
{
    public class TrackerToLog : IDebug
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<TrackerToLog>();
        public void Assert(bool condition)
        {
            
        }

        public void Assert(bool condition, string message)
        {
           
        }

        public void WriteLine(object value)
        {
            Logger.Trace(value.ToString());
        }

        public void WriteLine(string message)
        {
            Logger.Trace(message);
        }

        public void WriteLine(string format, params object[] args)
        {
            // Formatting is left to the logger, which receives the format string and arguments
            // unchanged.
            Logger.Trace(format,args);
        }

        public void WriteLineIf(bool condition, string message)
        {
            // Nothing is logged when the condition is false.
            if (condition)
                Logger.Trace(message);

        }
    }
}
