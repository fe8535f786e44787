/*
 * Keeps key-value settings in a dictionary that the constructor loads once from a JSON file. Write
 * rewrites the whole file after every change, saving to a temp file and then moving it over the
 * real one. All access to the dictionary goes through _sync, and change events are raised outside
 * the lock, after the file is written. The typed getters convert whatever the JSON held and fall
 * back to null or a default when conversion fails. A migration merges a plain preferences file
 * from the same folder, and test data sits beside the settings as separate test_<key>.json files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Persistence.Migration;

namespace Persistence
{
    /// <summary>
    /// User settings kept in a JSON file in the app's data folder. Every change is written to the
    /// file at once, so the settings survive a restart.
    /// </summary>
    public class PersistenceManager : IPersistenceManager, IPersistenceMigration
    {
        public const string SettingsFileName = "usersettings.json";
        public const string PlainPreferencesFileName = "preferences.json";
        public const string TestFirmwareUpdateKey = "update_firmware";

        private readonly object _sync = new object();
        private readonly string _folder;
        private readonly string _filePath;
        /// <summary>
        /// Values are either the JSON scalars as read (bool, long, double, string) or the compact
        /// JSON text of objects and arrays. They can also be whatever callers passed to
        /// SetUserSetting.
        /// </summary>
        private readonly Dictionary<string, object> _settings;

        public PersistenceManager(string dataFolder, string fileName = SettingsFileName)
        {
            _folder = dataFolder ?? throw new ArgumentNullException(nameof(dataFolder));
            Directory.CreateDirectory(_folder);
            _filePath = Path.Combine(_folder, fileName);
            // A missing or blank file gives an empty dictionary. Malformed JSON, or a top level
            // that is not an object, throws from JObject.Load.
            _settings = Read(_filePath);
        }

        public event EventHandler<UserSettingsChangedEventArgs> OnUserSettingChanged;

        public void SetUserSetting(string key, object value)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            lock (_sync)
            {
                // The value is set in memory before writing, so if Write throws, the change stays
                // in memory and no event is raised.
                _settings[key] = value;
                Write();
            }

            // Raised after the lock is released, so a slow handler does not hold up other threads
            // reading settings.
            OnUserSettingChanged?.Invoke(this, new UserSettingsChangedEventArgs(key, value, false));
        }

        public bool GetUserSettingAsBool(string key, bool defaultValue = false)
        {
            return GetUserSettingAsBoolNullable(key) ?? defaultValue;
        }

        public bool? GetUserSettingAsBoolNullable(string key)
        {
            var value = GetValue(key);
            switch (value)
            {
                case null:
                    return null;
                case bool b:
                    return b;
                case string s:
                    // Only "true" or "false" parse, in any letter case. A value such as "1" or
                    // "yes" gives null.
                    return bool.TryParse(s, out var parsed) ? parsed : null;
                default:
                    try
                    {
                        // Numbers convert as nonzero to true. For example, a stored 0L gives false
                        // and 2L gives true.
                        return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidCastException)
                    {
                        return null;
                    }
            }
        }

        public int GetUserSettingAsInt(string key, int defaultValue = 0)
        {
            var value = GetValue(key);
            if (value == null)
                return defaultValue;
            try
            {
                // Strings are parsed with the invariant culture, and doubles are rounded to even,
                // so 2.5 gives 2 and 3.5 gives 4. Values outside the Int32 range fall back to the
                // default.
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return defaultValue;
            }
        }

        public string GetUserSettingAsString(string key, string defaultValue = "")
        {
            var value = GetValue(key);
            // A stored bool comes back as "True" or "False", the .NET spelling rather than the
            // JSON one.
            return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public void DeleteUserSetting(string key)
        {
            bool removed;
            lock (_sync)
            {
                // The file is rewritten and the event raised only when the key existed, so
                // deleting an absent key has no effect.
                removed = _settings.Remove(key);
                if (removed)
                    Write();
            }

            if (removed)
                OnUserSettingChanged?.Invoke(this, new UserSettingsChangedEventArgs(key, null, true));
        }

        public KeyValuePair<string, object>[] GetUserSettingsForStringWildCard(string keyPrefix)
        {
            lock (_sync)
            {
                // The prefix match is ordinal and case sensitive, and a null prefix matches every
                // key. ToArray copies the matches while the lock is still held.
                return _settings.Where(s => s.Key.StartsWith(keyPrefix ?? string.Empty, StringComparison.Ordinal)).ToArray();
            }
        }

        public void FlushUserSettings()
        {
            lock (_sync)
            {
                Write();
            }
        }

        /// <summary>
        /// Takes over every setting of the plain preferences file (see MigratePersistenceManager).
        /// </summary>
        public void MigrateToEncryptedPreferences()
        {
            MigratePersistenceManager(key => true);
        }

        /// <summary>
        /// Settings found in the plain preferences file of the same folder, whose keys the filter
        /// accepts, are taken over where this store has no value for the key yet; the plain file
        /// is removed afterwards.
        /// </summary>
        public void MigratePersistenceManager(Func<string, bool> keyFilter)
        {
            var plainPath = Path.Combine(_folder, PlainPreferencesFileName);
            // Returns at once when this store is itself the preferences file, or when no such file
            // exists.
            if (plainPath == _filePath || !File.Exists(plainPath))
                return;

            var plain = Read(plainPath);
            lock (_sync)
            {
                foreach (var setting in plain)
                {
                    // Values already in this store win over the plain file. A null filter accepts
                    // every key.
                    if ((keyFilter == null || keyFilter(setting.Key)) && !_settings.ContainsKey(setting.Key))
                        _settings[setting.Key] = setting.Value;
                }
                // The store is written before the plain file is deleted, so the taken-over
                // settings are on disk first. This write happens even when nothing was taken over.
                Write();
            }
            File.Delete(plainPath);
        }

        public string GetTestFirmwareUpdateData()
        {
            var path = TestFirmwareDataPath(TestFirmwareUpdateKey);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public void SetTestFirmwareData(string key, string data)
        {
            // Written without the lock and outside the settings file. The key only shapes the file
            // name.
            File.WriteAllText(TestFirmwareDataPath(key), data);
        }

        private string TestFirmwareDataPath(string key) => Path.Combine(_folder, $"test_{key}.json");

        private object GetValue(string key)
        {
            if (key == null)
                return null;
            lock (_sync)
            {
                return _settings.TryGetValue(key, out var value) ? value : null;
            }
        }

        private static Dictionary<string, object> Read(string path)
        {
            var settings = new Dictionary<string, object>();
            if (!File.Exists(path))
                return settings;

            var text = File.ReadAllText(path);
            if (string.IsNullOrWhiteSpace(text))
                return settings;

            // Dates are left as strings, so they come back exactly as stored rather than as
            // DateTime.
            using var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
            var json = JObject.Load(reader);
            foreach (var property in json.Properties())
            {
                // Scalars keep their CLR value. Objects and arrays become compact JSON strings, so
                // after a reload they read back as text, not structure.
                settings[property.Name] = property.Value is JValue v ? v.Value : property.Value.ToString(Formatting.None);
            }
            return settings;
        }

        private void Write()
        {
            var json = new JObject();
            foreach (var setting in _settings)
            {
                // Each value must be serializable by JToken.FromObject. A string that holds object
                // JSON is written as a JSON string, not as the object.
                json[setting.Key] = setting.Value == null ? JValue.CreateNull() : JToken.FromObject(setting.Value);
            }

            var temp = _filePath + ".tmp";
            File.WriteAllText(temp, json.ToString(Formatting.Indented));
            // The text goes to the .tmp file first and is then moved over the settings file, so a
            // failed text write leaves the old settings file in place.
            File.Move(temp, _filePath, true);
        }
    }
}
