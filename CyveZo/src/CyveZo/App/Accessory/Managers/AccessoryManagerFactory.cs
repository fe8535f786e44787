using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyveZo.App.Common;
using Persistence;

namespace CyveZo.App.Accessory.Managers
{
    /// <summary>
    /// Creates the <see cref="AccessoryManager"/>, storing the accessories through the persistence
    /// manager when one is set up.
    /// </summary>
    public class AccessoryManagerFactory : IManagerFactory
    {
        public async Task<object> CreateInstance()
        {
            IPersistenceManager persistenceManager = null;
            if (Singleton.ManagerTypesInstalled.Contains(typeof(IPersistenceManager)))
            {
                persistenceManager = await Singleton.Get<IPersistenceManager>();
            }

            return new AccessoryManager(persistenceManager);
        }

        public List<Type> Dependencies => new List<Type>();

        public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Default;
    }
}
