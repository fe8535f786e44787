/*
 * Runs registered migration tasks once per app upgrade. Execute reads the last stored app version,
 * or estimates one when none parses. If that differs from the running version, it runs each added
 * task whose IsApplicable accepts the pair, in insertion order, then stores the running version.
 * Tasks must be added before Execute, which empties the list.
 */
namespace Gandalf.Migration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Gandalf.Classes;
    using Persistence;

    public class MigrationManager : IMigrationManager
    {
        private readonly IAppInfo _appInfo;

        private readonly IPersistenceManager _persistenceManager;

        /// <summary>
        /// Emptied after every Execute, whether or not any task ran, so tasks must be added again
        /// before the next call.
        /// </summary>
        private readonly List<IMigrationTask> _tasks = new List<IMigrationTask>();

        public MigrationManager(IAppInfo appInfo, IPersistenceManager persistenceManager)
        {
            _appInfo = appInfo ?? throw new ArgumentNullException(nameof(appInfo));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
        }

        public void AddTask(IMigrationTask task)
        {
            _tasks.Add(task);
        }

        public void Execute()
        {
            var currentAppVersion = _appInfo.AppVersion;
            // An empty or unparsable stored value means no version was saved. In that case a false
            // first-run splash flag yields 0.0.0, and otherwise an earlier version is estimated.
            if (!Version.TryParse(_persistenceManager.GetUserSettingAsString("settings.appinfo.version", ""), out var previousAppVersion))
            {
                var firstRun = !_persistenceManager.GetUserSettingAsBool("splash.is.first.time.application.run");
                previousAppVersion = GeneratePreviousVersion(firstRun, currentAppVersion);
            }

            if (previousAppVersion != currentAppVersion)
            {
                var validTasks = _tasks.Where(t => t.IsApplicable(previousAppVersion, currentAppVersion));
                foreach (var task in validTasks)
                {
                    task.Execute();
                }

                //Update current version
                _persistenceManager.SetUserSetting("settings.appinfo.version", currentAppVersion.ToString());
            }

            _tasks.Clear();
        }

        private Version GeneratePreviousVersion(bool firstRun, Version currentVersion)
        {
            if (firstRun)
            {
                return new Version(0, 0, 0);
            }

            // For example, 3.2.5 becomes 3.1.5; with a zero minor the major drops instead, so
            // 3.0.5 becomes 2.0.5.
            var minor = currentVersion.Minor <= 0 ? currentVersion.Minor : currentVersion.Minor - 1;
            var major = currentVersion.Minor <= 0 ? currentVersion.Major - 1 : currentVersion.Major;
            return new Version(major, minor, currentVersion.Build);
        }
    }
}
