/*
 * Keeps the logging switches and level in the persistence manager and exposes them as properties.
 * It raises LogStateChanged only when a stored console, file or level setting actually changes.
 * The encrypted log is set up in the constructor and again whenever its switch flips. Turning it
 * on creates a fresh timestamped file under the user log path. Derived classes supply the
 * persistence manager, the log paths, and the listing, sharing and clearing of files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using CyveZo.App.Common.Logging;


namespace Gandalf.Managers.LoggingManager
{
    public abstract class BaseLoggingManager : ILoggingManager
    {
        /// <summary>
        /// Age after which PrepareLogPathDirectory deletes a file; the comparison is strict, so a
        /// file created exactly seven days ago survives.
        /// </summary>
        protected TimeSpan _logfileLifetime = TimeSpan.FromDays(7);

        public BaseLoggingManager()
        {
            // Runs in the base constructor, so the derived GetPersistenceManager, and GetLogPath
            // when the encrypted log is on, are called before a derived constructor body has
            // executed.
            ConfigureEncryptedLog();
        }

        public bool LogToFile
        {
            get => GetPersistenceManager().GetLoggingToFile();
            set
            {
                // Comparing with the stored value first means assigning the current value neither
                // writes the setting nor raises LogStateChanged; the console and level setters
                // follow the same pattern.
                if (value != GetPersistenceManager().GetLoggingToFile())
                {
                    GetPersistenceManager().SetLoggingToFile(value);
                    LogStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool LogToConsole
        {
            get => GetPersistenceManager().GetLoggingToConsole();
            set
            {
                if (value != GetPersistenceManager().GetLoggingToConsole())
                {
                    GetPersistenceManager().SetLoggingToConsole(value);
                    LogStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool LogToEncryptedFile
        {
            get => GetPersistenceManager().GetLoggingToEncryptedFile();
            set
            {
                if (value != GetPersistenceManager().GetLoggingToEncryptedFile())
                {
                    GetPersistenceManager().SetLoggingToEncryptedFile(value);
                    // This switch raises no LogStateChanged; turning it on creates a new log file,
                    // while turning it off only clears the helper's enabled flag and leaves the
                    // previous path in place.
                    this.ConfigureEncryptedLog();
                }
            }
        }

        public LogLevel LogLevel
        {
            get => GetPersistenceManager().GetLoggingLevel();
            set
            {
                if (value != GetPersistenceManager().GetLoggingLevel())
                {
                    GetPersistenceManager().SetLoggingLevel(value);
                    LogStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string GetLogFileName()
        {
            // Uses local time to the second, so two calls within the same second yield the same
            // name, and PrepareLogFile then truncates that file because File.Create overwrites an
            // existing one.
            return DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".log";
        }

        public event EventHandler LogStateChanged;

        protected string NLogLayout
        {
            // NLog layout: date, time with milliseconds, logger name, level, message, then the
            // exception's ToString and stack trace when one is attached.
            get { return @"${date:format=yyyy-MM-dd},${date:format=HH\:mm\:ss.fff} ${logger} ${level} ${message} ${exception:format=ToString,StackTrace}"; }
        }

        /// <summary>
        /// A null argument means leave that setting unchanged. Each argument is reset to null when
        /// it matches the stored value or cannot be used, so the final check raises LogStateChanged
        /// once, and only if at least one setting was written.
        /// </summary>
        public void UpdateLoggingState(bool? logToConsole, bool? logToFile, string logLevel)
        {
            var persistenceManager = GetPersistenceManager();

            // Enum.TryParse is called without ignoreCase, so the name must match case exactly; an
            // unparsable string is ignored rather than thrown.
            if ((logLevel != null) && Enum.TryParse<LogLevel>(logLevel, out var level))
            {
                if (persistenceManager.GetLoggingLevel() != level)
                {
                    persistenceManager.SetLoggingLevel(level);
                }
                else
                {
                    logLevel = null;
                }
            }
            else
            {
                logLevel = null;
            }

            if ((logToConsole != null) && (logToConsole != persistenceManager.GetLoggingToConsole()))
            {
                persistenceManager.SetLoggingToConsole(logToConsole.Value);
            }
            else
            {
                logToConsole = null;
            }

            if ((logToFile != null) && (logToFile != persistenceManager.GetLoggingToFile()))
            {
                persistenceManager.SetLoggingToFile(logToFile.Value);
            }
            else
            {
                logToFile = null;
            }

            // Example: level and console already match, but file logging goes from off to on, so
            // one event is raised; if all three match, none is raised.
            if ((logLevel != null) || (logToConsole != null) || (logToFile != null))
            {
                LogStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual string PrepareLogFile(LogType logType)
        {
            var filePath = Path.Combine(this.GetLogPath(logType), this.GetLogFileName());
            // Disposing at once leaves an empty file on disk without holding a handle to it.
            File.Create(filePath).Dispose();
            return filePath;
        }

        protected virtual void PrepareLogPathDirectory(string path)
        {
            // CreateDirectory does nothing when the folder already exists, so this call doubles as
            // the cleanup pass for an existing log folder.
            Directory.CreateDirectory(path);
            foreach (var filePath in Directory.GetFiles(path))
            {
                // Both times are local; a file created eight days ago exceeds the seven-day
                // lifetime and is removed whatever its name or extension.
                if ((DateTime.Now.Subtract(File.GetCreationTime(filePath)) > _logfileLifetime))
                {
                    File.Delete(filePath);
                }
            }
        }

        public abstract Persistence.IPersistenceManager GetPersistenceManager();

        public abstract IEnumerable<string> GetLogFiles(LogType logType);

        public abstract void ShareLogs(LogType logType);

        public abstract void ClearAllLogFiles(LogType logType);

        protected abstract string GetLogPath(LogType logType);

        private void ConfigureEncryptedLog()
        {
            // The helper's static state is overwritten, so the manager constructed or toggled most
            // recently decides whether and where encrypted logs are written.
            EncryptedLoggerHelper.EncryptedLogEnabled = this.GetPersistenceManager().GetLoggingToEncryptedFile();
            if (EncryptedLoggerHelper.EncryptedLogEnabled)
            {
                // Encrypted logs go to the UserLogs path under a newly timestamped file name.
                EncryptedLoggerHelper.EncryptedLogPath = PrepareLogFile(LogType.UserLogs);
            }
        }
    }
}
