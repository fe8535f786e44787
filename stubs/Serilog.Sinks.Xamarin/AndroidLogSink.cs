// Stand-in for Serilog.Sinks.Xamarin: WriteTo.AndroidLog, writing each event to Android's log (logcat) at its level.
using System.IO;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;

namespace Serilog
{
    public static class LoggerConfigurationXamarinExtensions
    {
        const string DefaultOutputTemplate = "{Message:l}{NewLine:l}{Exception:l}";

        public static LoggerConfiguration AndroidLog(this LoggerSinkConfiguration sinkConfiguration,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum,
            string outputTemplate = DefaultOutputTemplate)
        {
            var formatter = new MessageTemplateTextFormatter(outputTemplate);
            return sinkConfiguration.Sink(new AndroidLogSink(formatter), restrictedToMinimumLevel);
        }

        sealed class AndroidLogSink : ILogEventSink
        {
            const string DefaultTag = "Serilog";

            readonly ITextFormatter formatter;

            public AndroidLogSink(ITextFormatter formatter) => this.formatter = formatter;

            /// <summary>The tag is the logger's source context when it has one.</summary>
            public void Emit(LogEvent logEvent)
            {
                using var writer = new StringWriter();
                formatter.Format(logEvent, writer);
                var message = writer.ToString();
                var tag = logEvent.Properties.TryGetValue(Constants.SourceContextPropertyName, out var context) && context is ScalarValue { Value: string name }
                    ? name
                    : DefaultTag;

                switch (logEvent.Level)
                {
                    case LogEventLevel.Verbose: Android.Util.Log.Verbose(tag, message); break;
                    case LogEventLevel.Debug: Android.Util.Log.Debug(tag, message); break;
                    case LogEventLevel.Information: Android.Util.Log.Info(tag, message); break;
                    case LogEventLevel.Warning: Android.Util.Log.Warn(tag, message); break;
                    case LogEventLevel.Error: Android.Util.Log.Error(tag, message); break;
                    default: Android.Util.Log.Wtf(tag, message); break;
                }
            }
        }
    }
}
