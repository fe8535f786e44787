using System;
using Newtonsoft.Json;
using Persistence;

namespace CyveZo.App.Model.Configuration
{
	/// <summary>
	/// Holds the configuration in use. It starts from the defaults, or from a configuration kept
	/// earlier, and takes a new one through <see cref="Load"/>.
	/// </summary>
	public class ConfigurationManager
	{
		public const string PersistedConfigurationKey = "configuration.persisted";

		private readonly IPersistenceManager _persistenceManager;

		public ConfigurationManager(ConfigurationData defaultConfiguration, IPersistenceManager persistenceManager)
		{
			_persistenceManager = persistenceManager;
			Configuration = defaultConfiguration ?? new ConfigurationData();

			var persisted = _persistenceManager?.GetUserSettingAsString(PersistedConfigurationKey);
			if (!string.IsNullOrEmpty(persisted))
			{
				Configuration = Merge(Configuration, persisted);
			}
		}

		public event EventHandler ConfigurationChanged;

		public ConfigurationData Configuration { get; private set; }

		/// <summary>
		/// Takes the values given in the JSON over the current ones; a configuration marked
		/// persistent is kept for the next start, otherwise a kept one is dropped.
		/// </summary>
		public ConfigurationData Load(string json)
		{
			Configuration = Merge(Configuration, json);

			if (_persistenceManager != null)
			{
				if (Configuration.PersistentConfiguration)
				{
					_persistenceManager.SetUserSetting(PersistedConfigurationKey, JsonConvert.SerializeObject(Configuration));
				}
				else
				{
					_persistenceManager.DeleteUserSetting(PersistedConfigurationKey);
				}

				_persistenceManager.FlushUserSettings();
			}

			ConfigurationChanged?.Invoke(this, EventArgs.Empty);
			return Configuration;
		}

		private static ConfigurationData Merge(ConfigurationData current, string json)
		{
			var merged = JsonConvert.DeserializeObject<ConfigurationData>(JsonConvert.SerializeObject(current));
			JsonConvert.PopulateObject(json, merged, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
			return merged;
		}
	}
}
