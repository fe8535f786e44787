/*
 * Stores whether each hearing aid supports direct streaming and whether the aids are bonded as
 * ASHA, as boolean user settings under fixed "settings.directStreaming" keys. The per-side flags
 * are written one side at a time. IsHearingSystemSupportingStreaming combines them according to
 * the hearing system configuration. ClearHearingAidStreamingSupportedValues deletes all three keys
 * together.
 */
using System;
using Persistence;
using CyveZo.App.Model;

namespace Gandalf.Managers.DirectStreamingManager
{
    public static class DirectStreamingPersistenceExtension
    {
        public static void SetHearingAidStreamingSupported(
            this IPersistenceManager persistenceManager,
            HearingInstrumentSide side,
            bool streamingSupported)
        {
            // Any side other than Left maps to the right-side key.
            var key = side == HearingInstrumentSide.Left
                ? "settings.directStreaming.HiSupportsStreamingLeft"
                : "settings.directStreaming.HiSupportsStreamingRight";

            persistenceManager.SetUserSetting(key, streamingSupported);
        }

        public static bool GetHearingAidStreamingSupported(
            this IPersistenceManager persistenceManager,
            HearingInstrumentSide side)
        {
            // A side that was never stored reads as not supported.
            const bool streamingIsSupportedDefaultValue = false;

            var key = side == HearingInstrumentSide.Left
            ? "settings.directStreaming.HiSupportsStreamingLeft"
            : "settings.directStreaming.HiSupportsStreamingRight";

            return persistenceManager.GetUserSettingAsBool(
                key: key, 
                defaultValue: streamingIsSupportedDefaultValue);
        }

        public static bool IsHearingSystemSupportingStreaming(
            this IPersistenceManager persistenceManager,
            HearingSystemConfiguration configuration)
        {
            bool streamingIsSupported = false;

            // These reads use the overload without a default, so the value for an unset key comes
            // from the persistence manager rather than the explicit false used above.
            bool leftHearingAidSupportsStreaming = persistenceManager.GetUserSettingAsBool("settings.directStreaming.HiSupportsStreamingLeft");
            bool rightHearingAidSupportsStreaming = persistenceManager.GetUserSettingAsBool("settings.directStreaming.HiSupportsStreamingRight");

            switch (configuration)
            {
                // The enum's zero value leaves the result false.
                case default(HearingSystemConfiguration):
                    break;
                case HearingSystemConfiguration.Left:
                    streamingIsSupported = leftHearingAidSupportsStreaming;
                    break;
                case HearingSystemConfiguration.Right:
                    streamingIsSupported = rightHearingAidSupportsStreaming;
                    break;
                case HearingSystemConfiguration.Binaural:
                // Two-aid configurations need both sides. For example, left true and right false
                // gives false.
                case HearingSystemConfiguration.Make2:
                    streamingIsSupported = leftHearingAidSupportsStreaming && rightHearingAidSupportsStreaming;
                    break;
                default:
                    // Any configuration value not listed above throws rather than returning false.
                    throw new ArgumentOutOfRangeException(nameof(configuration), configuration, null);
            }

            return streamingIsSupported;
        }

        public static void ClearHearingAidStreamingSupportedValues(
            this IPersistenceManager persistenceManager)
        {
            persistenceManager.DeleteUserSetting("settings.directStreaming.HiSupportsStreamingLeft");
            persistenceManager.DeleteUserSetting("settings.directStreaming.HiSupportsStreamingRight");
            // The ASHA bonding flag is removed along with the two streaming flags, so a clear
            // resets all three keys.
            persistenceManager.DeleteUserSetting("settings.directStreaming.HearingAidsBondedAsAsha");
        }

        public static void SetHearingAidsBondedAsAsha(
            this IPersistenceManager persistenceManager,
            bool bondedAsAsha) =>
            persistenceManager.SetUserSetting("settings.directStreaming.HearingAidsBondedAsAsha", bondedAsAsha);

        /// <summary>
        /// An unset key reads as not bonded.
        /// </summary>
        public static bool GetHearingAidsBondedAsAsha(
            this IPersistenceManager persistenceManager) =>
            persistenceManager.GetUserSettingAsBool("settings.directStreaming.HearingAidsBondedAsAsha", false);
    }
}
