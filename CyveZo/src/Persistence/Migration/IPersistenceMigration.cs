using System;

namespace Persistence.Migration
{
    /// <summary>
    /// A persistence manager that can take over the settings of the store it replaces.
    /// </summary>
    public interface IPersistenceMigration
    {
        /// <summary>
        /// Takes over the old store's settings whose keys the filter accepts.
        /// </summary>
        void MigratePersistenceManager(Func<string, bool> keyFilter);
    }
}
