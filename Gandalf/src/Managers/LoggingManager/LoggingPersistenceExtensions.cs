/*
 * Typed get and set helpers over IPersistenceManager for four logging settings. The level is
 * stored as its enum name, and three booleans choose file, encrypted-file and console output. Each
 * getter passes a default for an unset key: LogLevel.Off for the level and false for every flag.
 */
using System;
using CyveZo.App.Common.Logging;
using Persistence;

namespace Gandalf.Managers.LoggingManager
{
    internal static class LoggingPersistenceExtensions
    {
        private const string KeyLoggingLevel = "settings.loggingLevel";
        private const string KeyLoggingToFile = "settings.loggingToFile";
        private const string KeyLoggingToConsole = "settings.loggingToConsole";
        private const string KeyLoggingToEncryptedFile = "settings.loggingToEncryptedFile";

        internal static void SetLoggingLevel(this IPersistenceManager persistenceManager, LogLevel level)
        {
            persistenceManager.SetUserSetting(KeyLoggingLevel, level.ToString());
        }

        internal static LogLevel GetLoggingLevel(this IPersistenceManager persistenceManager)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException when the stored text
            // is not a LogLevel name. A name written by SetLoggingLevel reads back unchanged.
            return (LogLevel)Enum.Parse(typeof(LogLevel), persistenceManager.GetUserSettingAsString(KeyLoggingLevel, LogLevel.Off.ToString()));
        }

        internal static bool GetLoggingToFile(this IPersistenceManager persistenceManager)
        {
            bool defaultLoggingToFile = false;
            return persistenceManager.GetUserSettingAsBool(KeyLoggingToFile, defaultLoggingToFile);
        }

        internal static void SetLoggingToFile(this IPersistenceManager persistenceManager, bool log)
        {
            persistenceManager.SetUserSetting(KeyLoggingToFile, log);
        }

        internal static bool GetLoggingToEncryptedFile(this IPersistenceManager persistenceManager)
        {
            return  persistenceManager.GetUserSettingAsBool(KeyLoggingToEncryptedFile, false);
        }

        internal static void SetLoggingToEncryptedFile(this IPersistenceManager persistenceManager, bool log)
        {
            persistenceManager.SetUserSetting(KeyLoggingToEncryptedFile, log);
        }

        internal static bool GetLoggingToConsole(this IPersistenceManager persistenceManager)
        {
            bool defaultLoggingToConsole = false;
            return persistenceManager.GetUserSettingAsBool(KeyLoggingToConsole, defaultLoggingToConsole);
        }

        internal static void SetLoggingToConsole(this IPersistenceManager persistenceManager, bool log)
        {
            persistenceManager.SetUserSetting(KeyLoggingToConsole, log);
        }
    }
}
