/*
 * Creates the cloud manager, passing the persistence manager only when that manager type is
 * installed and null otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyveZo.App.Common;
using Persistence;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Creates the <see cref="CloudManager"/>, with the persistence manager when one is set up.
    /// </summary>
    public class CloudManagerFactory : IManagerFactory
    {
        public async Task<object> CreateInstance()
        {
            IPersistenceManager persistenceManager = null;
            if (Singleton.ManagerTypesInstalled.Contains(typeof(IPersistenceManager)))
            {
                persistenceManager = await Singleton.Get<IPersistenceManager>();
            }

            return new CloudManager(persistenceManager);
        }

        /// <summary>
        /// Declares no dependencies; the persistence manager is looked up at creation time instead.
        /// </summary>
        public List<Type> Dependencies => new List<Type>();

        public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Default;
    }
}
