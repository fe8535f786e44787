using System;
using System.Collections.Generic;

namespace Persistence
{
    /// <summary>
    /// The user's settings, stored by key. Values are bools, numbers and strings; the typed
    /// getters answer the default when a key is not set.
    /// </summary>
    public interface IPersistenceManager
    {
        /// <summary>
        /// Raised after a setting is set or deleted.
        /// </summary>
        event EventHandler<UserSettingsChangedEventArgs> OnUserSettingChanged;

        void SetUserSetting(string key, object value);

        bool GetUserSettingAsBool(string key, bool defaultValue = false);

        bool? GetUserSettingAsBoolNullable(string key);

        int GetUserSettingAsInt(string key, int defaultValue = 0);

        string GetUserSettingAsString(string key, string defaultValue = "");

        void DeleteUserSetting(string key);

        /// <summary>
        /// Every setting whose key starts with the given text, with its full key; an empty array
        /// when none does.
        /// </summary>
        KeyValuePair<string, object>[] GetUserSettingsForStringWildCard(string keyPrefix);

        /// <summary>
        /// Writes the settings to storage.
        /// </summary>
        void FlushUserSettings();

        /// <summary>
        /// Moves the settings kept in the old plain preferences into this store.
        /// </summary>
        void MigrateToEncryptedPreferences();

        /// <summary>
        /// The firmware update package description placed for testing, or null when there is none.
        /// </summary>
        string GetTestFirmwareUpdateData();

        /// <summary>
        /// Places a firmware package description for testing under its key ("update_firmware",
        /// "restore_firmware"); the "update_firmware" one is what GetTestFirmwareUpdateData returns.
        /// </summary>
        void SetTestFirmwareData(string key, string data);
    }
}
