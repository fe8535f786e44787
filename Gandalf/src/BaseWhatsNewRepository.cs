/*
 * Loads the What's New data once per repository instance and caches it. An embedded JSON resource
 * named by the subclass is deserialized, and the keys of all user settings matching the
 * shown-for-version prefix are attached as SavedVersions. AddWhatsNewVersion persists a setting
 * for one version and appends the same key to the cached list, so Get must have run before it is
 * called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Gandalf
{
    public abstract class BaseWhatsNewRepository : IWhatsNewRepository
    {
        public const string WhatsNewAlertHasBeenShownForVersionRow = "settings.whats.new.alert.shown.for.version";
        private readonly Persistence.IPersistenceManager _persistenceManager;
        private WhatsNewData _cachedWhatsNewModel;

        protected BaseWhatsNewRepository(Persistence.IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager;
        }

        protected abstract string WhatsNewJsonFile { get; }

        public WhatsNewData Get()
        {
            // The first call does the resource read and settings query; later calls return the
            // same object, including keys added since.
            return _cachedWhatsNewModel ?? (_cachedWhatsNewModel = LoadData());
        }

        public void AddWhatsNewVersion(Version appVersionBuild)
        {
	        // For version 2.3.1 the key is the prefix followed by ".2.3.1", which is the same
	        // prefix GetPersistedData searches for.
	        var key = $"{WhatsNewAlertHasBeenShownForVersionRow}.{appVersionBuild}";
            _persistenceManager.SetUserSetting(key, true);
            // Throws NullReferenceException if Get has not filled the cache yet.
            _cachedWhatsNewModel.SavedVersions.Add(key);
        }

        private WhatsNewData LoadData()
        {
	        WhatsNewData configurationData = GetConfigurationData();
            return GetPersistedData(configurationData);
        }

        private WhatsNewData GetConfigurationData()
        {
	        if (string.IsNullOrEmpty(WhatsNewJsonFile))
	        {
		        throw new ArgumentNullException(nameof(WhatsNewJsonFile));
	        }
	        
            // The resource is looked up in the assembly that contains Resources.Strings; a name
            // not found there gives a null stream, which the StreamReader constructor rejects.
            var dataModelFromFile = typeof(Resources.Strings).GetTypeInfo().Assembly.GetManifestResourceStream(WhatsNewJsonFile);
            var jsonString = new StreamReader(dataModelFromFile).ReadToEnd();
            var deserializedModel = JsonConvert.DeserializeObject<WhatsNewData>(jsonString);
            // Empty JSON deserializes to null, so a default object takes its place and callers
            // never receive null.
            return deserializedModel ?? new WhatsNewData();
        }

        private WhatsNewData GetPersistedData(WhatsNewData whatsNewModel)
        {
	        KeyValuePair<string, object>[] whatsNewAlertHasBeenShown = _persistenceManager.GetUserSettingsForStringWildCard(WhatsNewAlertHasBeenShownForVersionRow);
            // A null settings result becomes an empty list, so SavedVersions is never null after
            // loading.
            whatsNewModel.SavedVersions = whatsNewAlertHasBeenShown?.Select(x => x.Key).ToList() ?? new List<string>();
            return whatsNewModel;
        }
    }
}
