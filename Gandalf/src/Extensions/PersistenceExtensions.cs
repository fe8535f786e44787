using System.Resources;
using Gandalf.Location;
using MvvmCross;
using Persistence;

namespace Gandalf.Extensions
{
    public static class PersistenceExtensions
    {
        private const string KeyDisconnectWhenGoingToBackground = "settings.disconnectWhenGoingToBackground";
        private const string KeyBLEConnectionEnabled = "settings.bleConnectionEnabled";
        private const string KeyUseScanForDiscovery = "settings.useScanForDiscovery";
        private const string KeyUsePairedDevicesForDiscovery = "settings.usePairedDevicesForDiscovery";
        private const bool AutoDetectFavoritsDefaultValue = true;
        private const bool AuracastIntroductoryDefaultValue = true;

        /// <summary>
        /// Writes, flushes and broadcasts only when the value actually changes. The broadcast flag
        /// is the inverse of autoUpdate.
        /// </summary>
        public static void SetFavoritesAutoUpdate(this IPersistenceManager persistenceManager, bool autoUpdate, bool isInDemoMode)
        {
            if (persistenceManager.GetFavoritesAutoUpdate(isInDemoMode) != autoUpdate)
            {
                persistenceManager.SetUserSetting(GetAutoProgramChangePreferenceName(isInDemoMode), autoUpdate);
                persistenceManager.FlushUserSettings();
                Mvx.IoCProvider.GetSingleton<ILocationManager>()
                    .BroadcastLocalNotifications(!autoUpdate);
            }
        }

        /// <summary>
        /// Defaults to true when never set.
        /// </summary>
        public static bool GetFavoritesAutoUpdate(this IPersistenceManager persistenceManager, bool isInDemoMode) =>
            persistenceManager.GetUserSettingAsBool(
                GetAutoProgramChangePreferenceName(isInDemoMode),
                AutoDetectFavoritsDefaultValue);

        /// <summary>
        /// Demo mode keeps its own setting, so toggling it there does not alter the real
        /// preference.
        /// </summary>
        private static string GetAutoProgramChangePreferenceName(bool isInDemoMode) =>
            isInDemoMode ? "settings.auto.program.change.demo" : "settings.auto.program.change";

        #region Has Displayed Price Point Differentiation
        /// <summary>
        /// Flushed immediately, unlike the BLE setters below, which only set the value.
        /// </summary>
        public static void SetShownPricePointDifferentiation(this IPersistenceManager persistenceManager, bool hasShown = true)
        {
            persistenceManager.SetUserSetting("state.has.displayed.price.point.differentiation", hasShown);
            persistenceManager.FlushUserSettings();
        }

        public static void SetAuracastIntroductory(this IPersistenceManager persistenceManager, bool value)
        {
            persistenceManager.SetUserSetting("auracast.introductory", value);
            persistenceManager.FlushUserSettings();
        }

        /// <summary>
        /// Defaults to true, so the introduction counts as pending until it is set to false.
        /// </summary>
        public static bool GetAuracastIntroductory(this IPersistenceManager persistenceManager) =>
            persistenceManager.GetUserSettingAsBool("auracast.introductory", AuracastIntroductoryDefaultValue);

        public static bool HasShownPricePointDifferentiation(this IPersistenceManager persistenceManager) =>
            persistenceManager.GetUserSettingAsBool("state.has.displayed.price.point.differentiation", false);
        #endregion

        #region BLE Commands
        /// <summary>
        /// Tells if the app should disconnect from the hearing system when going to background. The default comes from the resources.
        /// </summary>
        /// <param name="persistenceManager">Manager instance</param>
        /// <returns>Tells if should disconnect</returns>
        public static bool DisconnectWhenGoingToBackground(this IPersistenceManager persistenceManager)
        {
            var resourceManager = Mvx.IoCProvider.GetSingleton<ResourceManager>();
            // A stored value wins. Otherwise the default is parsed from the resource string, which
            // must be "True" or "False" in any case. A missing or other value makes bool.Parse
            // throw.
            return persistenceManager.GetUserSettingAsBoolNullable(KeyDisconnectWhenGoingToBackground)
                   .GetValueOrDefault(bool.Parse(resourceManager.GetString("DisconnectWhenGoingToBackground")));
        }

        /// <summary>
        /// Sets whether the app should disconnect from the hearing system when going to background.
        /// </summary>
        /// <param name="persistenceManager">Manager instance</param>
        /// <param name="state">Indicates if the app should disconnect</param>
        public static void DisconnectWhenGoingToBackground(this IPersistenceManager persistenceManager, bool state)
        {
            persistenceManager.SetUserSetting(KeyDisconnectWhenGoingToBackground, state);
        }

        /// <summary>
        /// Tells if the BLE connection is enabled. The default comes from the resources.
        /// </summary>
        /// <param name="persistenceManager">Manager instance</param>
        /// <returns>Tells if ble connection is enabled or not</returns>
        public static bool BLEConnectionEnabled(this IPersistenceManager persistenceManager)
        {
            var resourceManager = Mvx.IoCProvider.GetSingleton<ResourceManager>();
            // Same rule: a stored value first, then the resource default parsed with bool.Parse.
            return persistenceManager.GetUserSettingAsBoolNullable(KeyBLEConnectionEnabled)
                   .GetValueOrDefault(bool.Parse(resourceManager.GetString("BLEConnectionEnabled")));
        }

        /// <summary>
        /// Enables or disables the BLE connection.
        /// </summary>
        /// <param name="persistenceManager">Manager instance</param>
        /// <param name="state">Indicates if the app should enable BLE connection</param>
        public static void BLEConnectionEnabled(this IPersistenceManager persistenceManager, bool state)
        {
            persistenceManager.SetUserSetting(KeyBLEConnectionEnabled, state);
        }

        /// <summary>
        /// Tells if the scan should be used to discover new Bluetooth devices.
        /// </summary>
        /// <param name="persistenceManager">Manager instance</param>
        /// <returns>Tells if scan should be used or not to discover new Bluetooth devices.</returns>
        public static bool UseScanForDiscovery(this IPersistenceManager persistenceManager)
        {
            var resourceManager = Mvx.IoCProvider.GetSingleton<ResourceManager>();
            // Same rule: a stored value first, then the resource default parsed with bool.Parse.
            return persistenceManager.GetUserSettingAsBoolNullable(KeyUseScanForDiscovery)
                   .GetValueOrDefault(bool.Parse(resourceManager.GetString("UseScanForDiscovery")));
        }

        /// <summary>
        /// Sets to use scan to discove new Bluetooth devices.
        /// </summary>
        /// <param name="persistenceManager">Manager instance</param>
        /// <param name="state">Indicates to use scan to discover new Bluetooth devices.</param>
        public static void UseScanForDiscovery(this IPersistenceManager persistenceManager, bool state)
        {
            persistenceManager.SetUserSetting(KeyUseScanForDiscovery, state);
        }

        /// <summary>
        /// Tells if the paired (bonded) devices should be used to discover Bluetooth devices.
        /// </summary>
        /// <param name="persistenceManager">Manager instance</param>
        /// <returns>Tells if paired devices should be used to discover Bluetooth devices.</returns>
        public static bool UsePairedDevicesForDiscovery(this IPersistenceManager persistenceManager)
        {
            var resourceManager = Mvx.IoCProvider.GetSingleton<ResourceManager>();
            // Same rule: a stored value first, then the resource default parsed with bool.Parse.
            return persistenceManager.GetUserSettingAsBoolNullable(KeyUsePairedDevicesForDiscovery)
                   .GetValueOrDefault(bool.Parse(resourceManager.GetString("UsePairedDevicesForDiscovery")));
        }

        /// <summary>
        /// Sets to use paired (bonded) devices to discover Bluetooth devices.
        /// </summary>
        /// <param name="persistenceManager">Manager instance</param>
        /// <param name="state">Indicates to use paired devices to discover Bluetooth devices.</param>
        public static void UsePairedDevicesForDiscovery(this IPersistenceManager persistenceManager, bool state)
        {
            persistenceManager.SetUserSetting(KeyUsePairedDevicesForDiscovery, state);
        }
        #endregion
    }
}
