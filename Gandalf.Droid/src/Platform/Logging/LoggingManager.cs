/*
 * Sets up Android logging on top of NLog and gives access to the per-type log folders for listing,
 * clearing and sharing. The constructor builds an NLog configuration from the base class's
 * LogLevel and LogToFile settings. It then installs a log manager that sends each message both to
 * NLog and to an encrypted log store, and rebuilds the NLog configuration whenever the base raises
 * LogStateChanged. Log files for a LogType live in a folder named after that type under the app's
 * private files directory. ShareLogs zips that folder into the cache directory and passes the
 * archive to the system share sheet through a FileProvider URI.
 */
using System;
using CyveZo.App.Common.Logging;
using System.Collections.Generic;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLogger = NLog;
using Android.Content;
using AndroidX.Core.Content;
using Android.OS;
using Gandalf.Managers;
using System.Linq;
using Java.IO;
using Java.Util.Zip;
using CyveZo.App.Common.Extensions;
using File = System.IO.File;
using Persistence;
using CyveZo.App.Persistence;
using Gandalf.Managers.LoggingManager;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.Droid.Platform.Logging
{
    public class LoggingManager : BaseLoggingManager
    {
        public LoggingManager()
        {
            // Applies the current level and targets to NLog; the LogStateChanged handler repeats
            // this call, so a settings change takes effect without a restart.
            ConfigureLogConditioned();
            // Every logger obtained through LogProvider writes to both managers: NLog, filtered by
            // the rules built here, and the encrypted manager, which is built with Trace, the most
            // verbose level, independently of those rules.
            LogProvider.LogManager = new MultipleLogManager(new NLogManager(),
                                                              new EncryptedLogManager(CyveZo.App.Common.Logging.LogLevel.Trace, new LogsEncrypter(
                                                                  System.Text.Encoding.UTF8.GetBytes("<LOG_ENCRYPTION_KEY>"))));

            // The handler ignores its arguments and rebuilds the whole configuration from the
            // current properties.
            LogStateChanged += (e, s) => ConfigureLogConditioned();
        }

        public override IPersistenceManager GetPersistenceManager()
        {
            return PlatformSingletons.PersistenceManager;
        }

        public override void ShareLogs(LogType logType)
        {
            // logs.zip is rebuilt from scratch on each call, so the shared archive reflects the
            // folder as it is now.
            var zipPath = CreateZipFile(logType);
            // FileProvider resolves a content URI only for an authority declared by a provider in
            // the app manifest, so this string must match that declaration; GetUriForFile throws
            // if the file lies outside the provider's configured paths.
            var provider = Android.App.Application.Context.PackageName + ".provider";

            Context? context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            var uri = FileProvider.GetUriForFile(context!, provider, new global::Java.IO.File(zipPath));

            var shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("application/zip");
            shareIntent.PutExtra(Intent.ExtraStream, uri);
            shareIntent.PutExtra(Intent.ExtraSubject, "logs.zip");
            shareIntent.PutExtra(Intent.ExtraText, "Sharing the diagnostics logs");
            shareIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

            context.StartActivity(Intent.CreateChooser(shareIntent, "Share Diagnostics"));

        }

        public override void ClearAllLogFiles(LogType logType)
        {
            // Unlike GetLogPath, this does not create the folder, so Directory.GetFiles throws
            // DirectoryNotFoundException if it does not exist yet; subfolders are left in place.
            string folder = Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, logType.ToString());

            Directory.GetFiles(folder).ForEach(File.Delete);
        }

        public override IEnumerable<String> GetLogFiles(LogType logType)
        {
            // Returns bare file names, not full paths; CreateZipFile joins them back onto the same
            // folder and uses them as entry names.
            var files = Directory.GetFiles(GetLogPath(logType));

            return files.Select(e => Path.GetFileName(e));
        }

        protected override string GetLogPath(LogType logType)
        {
            var logPath = Android.App.Application.Context.FilesDir.AbsolutePath;
            logPath = Path.Combine(logPath, logType.ToString());
            PrepareLogPathDirectory(logPath);
            return logPath;
        }

        private string CreateZipFile(LogType logType)
        {
            var logPath = GetLogPath(logType);
            var zipDirectory = Android.App.Application.Context.CacheDir.AbsolutePath + "/zips";

            Directory.CreateDirectory(zipDirectory);

            var zipPath = zipDirectory + "/logs.zip";

            // FileMode.CreateNew below throws if the file already exists, so the previous archive
            // is removed first.
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }

            var s = new ZipOutputStream(new FileStream(zipPath, FileMode.CreateNew));
            // Files are copied in 4096-byte chunks; Read returns 0 at end of file, which ends the
            // loop, and only the count actually read is written.
            var buffer = new byte[4096];

            foreach(var nextFile in GetLogFiles(logType))
            {
                var entry = new ZipEntry(nextFile);
                s.PutNextEntry(entry);
                
                var fs = new FileStream(logPath + "/" + nextFile, FileMode.Open);
                int count;
                while ((count = fs.Read(buffer, 0, buffer.Length)) > 0)
                {
                    s.Write(buffer, 0, count);
                }

                s.CloseEntry();
                fs.Close();
            }

            s.Close();

            return zipPath;
        }


        private void ConfigureLogConditioned()
        {
            var loggingConfiguration = new LoggingConfiguration();

            var logLevel = LogLevel;
            if (logLevel != CyveZo.App.Common.Logging.LogLevel.Off)
            {
                var targetsList = SetTargetsLists();
                foreach (var target in targetsList)
                {
                    loggingConfiguration.AddTarget(target);

                    // Adds one rule per target, covering the configured level up to Fatal for all
                    // logger names; for example, LogLevel Info gives Info to Fatal, so Trace and
                    // Debug messages are dropped.
                    loggingConfiguration.AddRule(logLevel.ToNLogLevel(), CyveZo.App.Common.Logging.LogLevel.Fatal.ToNLogLevel(), target, "*");
                }
            }

            // Assigning replaces NLog's previous configuration; when the level is Off or there are
            // no targets, the configuration is empty and NLog writes nothing.
            NLogger.LogManager.Configuration = loggingConfiguration;

        }

        private List<Target> SetTargetsLists()
        {
            return GetFileTargetsList();
        }

        private List<Target> GetFileTargetsList()
        {
            var logTargetsList = new List<Target>();
            // With LogToFile false the list is empty, so no rules are added even when the level is
            // not Off.
            if (LogToFile)
            {
                // Writes always go to the Persistent log file, whatever LogType the other methods
                // receive; KeepFileOpen avoids reopening the file for every message.
                var logfile = new NLog.Targets.FileTarget("fileTarget")
                {

                    FileName = PrepareLogFile(LogType.Persistent),
                    Layout = NLogLayout,
                    KeepFileOpen = true
                };

                // The async wrapper queues messages and writes them on a background thread, so
                // callers do not wait on file I/O.
                var logfileWrapper = new NLog.Targets.Wrappers.AsyncTargetWrapper(logfile);
                logTargetsList.Add(logfileWrapper);
            }
            return logTargetsList;
        }

        private List<Target> GetConsoleTargetsList(List<Target> fileTargets)
        {
            if (LogToConsole)
            {
                var androidUtilLog = new NLog.Targets.AndroidUtilLogTarget()
                {
                    Name = "consoleTarget",
                    Layout = "ALLEREN: ${message} ${exception:format=ToString,StackTrace}"
                };

                fileTargets.Add(androidUtilLog);
            }
            return fileTargets;
        }
    }
}
