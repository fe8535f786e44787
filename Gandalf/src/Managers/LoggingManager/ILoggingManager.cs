using System;
using System.Collections.Generic;
using CyveZo.App.Common.Logging;


namespace Gandalf.Managers.LoggingManager
{
    /// <summary>
    /// Each log type is a separate set of files; each method acts on only one. Persistent is
    /// the Logs set, under the name the Android file log writes it by.
    /// </summary>
    public enum LogType
    {
        Logs,
        UserLogs,
        CyveZoAppComponent,
        Persistent = Logs
    }

    public interface ILoggingManager
    {

        event EventHandler LogStateChanged;
        IEnumerable<string> GetLogFiles(LogType logType);
        void ShareLogs(LogType logType);
        void ClearAllLogFiles(LogType logType);
        /// <summary>
        /// The three outputs can be switched on and off independently.
        /// </summary>
        bool LogToFile { get; set; }
        bool LogToConsole { get; set; }
        bool LogToEncryptedFile { get; set; }
        LogLevel LogLevel { get; set; }
        /// <summary>
        /// A null flag leaves that output unchanged; logLevel is a string and has to be parsed into
        /// a LogLevel.
        /// </summary>
        void UpdateLoggingState(bool? logToConsole, bool? logToFile, string logLevel);
    }
}
