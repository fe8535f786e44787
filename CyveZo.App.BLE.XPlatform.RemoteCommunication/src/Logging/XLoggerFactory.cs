/*
 * Creates named XLogger instances that share one static Common.Logging logger and read this
 * factory's LogLevel, which starts at Off, whenever they check it.
 */
using CyveZo.XPlatform.Logging;

namespace CyveZo.App.BLE.XPlatform.RemoteCommunication.Logging
{
    public class XLoggerFactory : ILoggerFactory
    {
        private static readonly Common.Logging.ILogger logger = Common.Logging.LogProvider.LogManager.GetLogger<XLoggerFactory>();
        public ILogger CreateLogger(string loggerName)
        {
            return new XLogger(this, loggerName, logger);
        }

        public LogLevel LogLevel { get; set; } = LogLevel.Off;
    }
}
