/*
 * Hands off to the persistence manager's own migration when that manager also implements
 * IPersistenceMigration. The check ignores the version pair, so it applies on every upgrade.
 */
using Persistence;
using System;
using Persistence.Migration;

namespace Gandalf.Migration.Tasks
{
    public class PersistenceMigrationTask : IMigrationTask
    {
        private readonly IPersistenceManager _persistenceManager;

        public PersistenceMigrationTask(IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager;
        }

        public bool IsApplicable(Version oldVersion, Version newVersion)
        {
            return this._persistenceManager is IPersistenceMigration;
        }

        /// <summary>
        /// The callback passed returns true for every argument.
        /// </summary>
        public void Execute()
        {
            (_persistenceManager as IPersistenceMigration).MigratePersistenceManager(e => { return true; });
        }
    }
}
