/*
 * Builds a ConfigurationManager from the factory's default configuration and the persistence
 * manager obtained from Singleton. Dependencies names IPersistenceManager, the one service
 * awaited, so the two must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.Common;
using Persistence;

namespace CyveZo.App.Model.Configuration
{
	public class ConfigurationManagerFactory : IManagerFactory
	{
		private readonly ConfigurationData _defaultConfiguration;

		public ConfigurationManagerFactory(ConfigurationData defaultConfiguration)
		{
			// A null default is refused here, when the factory is made, rather than later when the
			// manager is built.
			_defaultConfiguration = defaultConfiguration ?? throw new ArgumentNullException(nameof(defaultConfiguration));
		}

		public async Task<object> CreateInstance() =>
			new ConfigurationManager(_defaultConfiguration, await Singleton.Get<IPersistenceManager>().ConfigureAwait(false));

		public List<Type> Dependencies => new List<Type> { typeof(IPersistenceManager) };

		public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Default;
	}
}
