/*
 * Sets up process-wide persistence and logging managers once, using double-checked locking on a
 * volatile flag. Init blocks while the encrypted persistence manager is created. On the first run
 * it migrates old preference data and records that in a user setting. It then registers a
 * persistence factory with Singleton and creates the logging manager.
 */
using Android.App;
using Gandalf.Devices;
using Gandalf.Droid.Platform.Logging;
using Gandalf.Droid.Platform.Persistence;
using Gandalf.Managers;
using Gandalf.Managers.LoggingManager;
using Persistence;
using Persistence.Droid;
using CyveZo.App.Common;

namespace Gandalf.Droid.Platform
{
    public static class PlatformSingletons
    {
        #region Constants

        /// <summary>
        /// Serves only as the lock object in Init.
        /// </summary>
        private const string LockingPrimitive = "";
        private const string HasMigratedKey = "hasMigrateToEncryptedPreferences";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Volatile so that the unlocked first check in Init sees a true written by another thread
        /// inside the lock.
        /// </summary>
        static volatile bool _initialized;

        #endregion Fields

        #region Properties

        public static ILoggingManager LoggingManager { get; private set; }
        public static IPersistenceManager PersistenceManager { get; private set; }

        #endregion Properties

        #region Methods
        internal static void Init()
        {
            if (_initialized)
                return;

            lock (LockingPrimitive)
            {
                if (_initialized)
                    return;


                // Result blocks the caller until the factory's task completes. If the instance is
                // not an IPersistenceManager, the cast gives null, and the null-conditional calls
                // below then skip migration.
                PersistenceManager = new EncryptedPersistenceDroidManagerFactory(Application.Context).CreateInstance().Result as IPersistenceManager;

                // If app was not yet migrated to EncryptedPreferences, migrate the old data from DefaultSharedPreferences to EncryptedPreferences like iOS
                if (PersistenceManager?.GetUserSettingAsBool(HasMigratedKey, false) == false)
                {
                    PersistenceManager?.MigrateToEncryptedPreferences();
                    // The flag is written only after migration returns, so a migration that throws
                    // is attempted again on a later Init.
                    PersistenceManager?.SetUserSetting(HasMigratedKey, true);
                }

                Singleton.Set<IPersistenceManager>(new PlatformPersistenceManagerFactory());
                LoggingManager = new LoggingManager();

                // Set after creation, so if creation throws, a later call tries again.
                _initialized = true;
            }
        }

        #endregion Methods
    }
}
