/*
 * Resets the NPS values and the store rating whenever the major or minor version changes, so a
 * build-only update such as 3.1.0 to 3.1.4 keeps them.
 */
namespace Gandalf.Migration.Tasks
{
    using System;
    using Gandalf.Managers;
    using Gandalf.Managers.NPSManager;
    using MvvmCross;

    public class AppRatingMigrationTask : IMigrationTask
    {
        private readonly IAppRatingManager _appRatingManager;

        public AppRatingMigrationTask(IAppRatingManager appRatingManager)
        {
            _appRatingManager = appRatingManager ?? throw new ArgumentNullException(nameof(appRatingManager));
        }

        public bool IsApplicable(Version oldVersion, Version newVersion)
        {
            return oldVersion.Major != newVersion.Major || oldVersion.Minor != newVersion.Minor;
        }

        public void Execute()
        {
            // The NPS manager is resolved from the MvvmCross container when the task runs, not
            // injected through the constructor.
            Mvx.IoCProvider.Resolve<INPSManager>().ResetNPSValues();
            _appRatingManager.ResetStoreRating();
        }
    }
}
