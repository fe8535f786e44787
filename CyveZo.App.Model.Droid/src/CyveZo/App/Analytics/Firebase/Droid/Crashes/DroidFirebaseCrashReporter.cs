// Stand-in for the Firebase Crashlytics service: keeps the errors it is sent and writes them to the log.
using System;
using System.Collections.Generic;
using Android.Content;
using CyveZo.App.Common.Logging;
using CyveZo.App.CrashReporter;

namespace CyveZo.App.Analytics.Firebase.Droid.Crashes
{
    /// <summary>
    /// Reports errors the app caught. Reports made before Initialize are kept and counted as sent
    /// when it runs.
    /// </summary>
    public class DroidFirebaseCrashReporter : ICrashReporter
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<DroidFirebaseCrashReporter>();

        private readonly Context _context;
        private readonly List<Exception> _reports = new List<Exception>();

        public DroidFirebaseCrashReporter(Context context)
        {
            _context = context;
        }

        public bool IsInitialized { get; private set; }

        public IReadOnlyList<Exception> Reports
        {
            get
            {
                lock (_reports)
                {
                    return _reports.ToArray();
                }
            }
        }

        public void Initialize()
        {
            IsInitialized = true;
            Logger.Debug("Crash reporting started for {0} with {1} waiting reports", _context?.PackageName, Reports.Count);
        }

        public void Report(Exception exception)
        {
            if (exception == null)
                return;
            lock (_reports)
            {
                _reports.Add(exception);
            }
            Logger.Error(exception, "Reported error");
        }
    }
}
