/*
 * Builds the persistence-backed favorites store after awaiting the persistence manager singleton.
 * It declares that manager as its only dependency and requests WhenReady initialization.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gandalf.Favorites;
using CyveZo.App.Common;
using CyveZo.App.Final.Favorites;

namespace Gandalf.Favorites
{
    public class FavoritesDataAccessPersistenceFactory : IManagerFactory
    {
        public async Task<object> CreateInstance()
        {
            return new FavoritesDataAccessPersistence(await Singleton.Get<Persistence.IPersistenceManager>());
        }

        /// <summary>
        /// A new list is built on each read, so callers can change it without affecting later
        /// reads.
        /// </summary>
        public List<Type> Dependencies => new List<Type> { typeof(Persistence.IPersistenceManager) };

        public ManagerInitializationMode InitializationMode => ManagerInitializationMode.WhenReady;
    }
}
