/*
 * Exposes the persistence manager held by PlatformSingletons through the factory interfaces. Both
 * asynchronous creators and the synchronous CreateSync return that same shared instance and build
 * nothing themselves. The factory declares no dependencies and default initialization.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Persistence;

using CyveZo.App.Common;

namespace Gandalf.Droid.Platform.Persistence
{
	public class PlatformPersistenceManagerFactory : IManagerFactory, ICreator<object>, ICreator<IPersistenceManager>
    {
		Task<IPersistenceManager> ICreator<IPersistenceManager>.CreateInstance()
		{
            return Task.FromResult(PlatformSingletons.PersistenceManager);
		}

        public List<Type> Dependencies => null;

        public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Default;

        public IPersistenceManager CreateSync()
        {
            return PlatformSingletons.PersistenceManager;
        }

        public Task<object> CreateInstance()
        {
            return Task.FromResult<object>(PlatformSingletons.PersistenceManager);
        }
    }
}
