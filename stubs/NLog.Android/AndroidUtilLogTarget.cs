// Stand-in for NLog's Android target: NLog.Targets.AndroidUtilLogTarget writes each event to Android's log (android.util.Log).
using Android.Util;

namespace NLog.Targets
{
    [Target("AndroidUtilLog")]
    public class AndroidUtilLogTarget : TargetWithLayout
    {
        protected override void Write(LogEventInfo logEvent)
        {
            var message = RenderLogEvent(Layout, logEvent);
            var tag = logEvent.LoggerName ?? string.Empty;
            if (logEvent.Level >= LogLevel.Error) Log.Error(tag, message);
            else if (logEvent.Level == LogLevel.Warn) Log.Warn(tag, message);
            else if (logEvent.Level == LogLevel.Info) Log.Info(tag, message);
            else if (logEvent.Level == LogLevel.Debug) Log.Debug(tag, message);
            else Log.Verbose(tag, message);
        }
    }
}
