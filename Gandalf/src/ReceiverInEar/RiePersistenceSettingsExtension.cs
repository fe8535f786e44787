/*
 * Stores receiver-error bookkeeping as user settings: whether an error dialog was shown and
 * whether a local notification was sent, each per ear, plus the last sent receiver data per
 * instrument side as a string. Each boolean has its own setting key per side. Both is not a key of
 * its own: on write it fans out to the two side keys, and on read it combines them with AND. The
 * boolean getters throw ArgumentOutOfRangeException for None, while the setters write nothing for
 * it.
 */
using System;
using Gandalf.Classes;
using Persistence;
using CyveZo.App.Model;

namespace Gandalf.ReceiverInEar
{
    public static class RiePersistenceSettingsExtension
    {
        public static void SetDidShowRieErrorDialog(this IPersistenceManager persistenceManager, RieErrorSide side, bool didShow)
        {
            switch (side)
            {
                // Writes both side keys through the Left and Right cases, so the two side values
                // end up equal.
                case RieErrorSide.Both:
                    persistenceManager.SetDidShowRieErrorDialog(RieErrorSide.Left, didShow);
                    persistenceManager.SetDidShowRieErrorDialog(RieErrorSide.Right, didShow);
                    break;
                case RieErrorSide.Left:
                    persistenceManager.SetUserSetting("settings.rie.didshowrieerrordialogforleftside", didShow);
                    break;
                case RieErrorSide.Right:
                    persistenceManager.SetUserSetting("settings.rie.didshowrieerrordialogforrightside", didShow);
                    break;
            }
        }

        public static bool GetDidShowRieErrorDialog(this IPersistenceManager persistenceManager, RieErrorSide side)
        {
            switch (side)
            {
                case RieErrorSide.Left:
                    return persistenceManager.GetUserSettingAsBool("settings.rie.didshowrieerrordialogforleftside");
                case RieErrorSide.Right:
                    return persistenceManager.GetUserSettingAsBool("settings.rie.didshowrieerrordialogforrightside");
                // True only if both sides are marked; a single unmarked side gives false.
                case RieErrorSide.Both:
                    return persistenceManager.GetDidShowRieErrorDialog(RieErrorSide.Left) && persistenceManager.GetDidShowRieErrorDialog(RieErrorSide.Right);
                default:
                    // Reached for None or for any value outside the three cases.
                    throw new ArgumentOutOfRangeException();
            }
            
        }

        public static void SetDidSendRieErrorPushNotification(this IPersistenceManager persistenceManager, RieErrorSide side, bool didSend)
        {
            switch (side)
            {
                case RieErrorSide.Both:
                    persistenceManager.SetDidSendRieErrorPushNotification(RieErrorSide.Left, didSend);
                    persistenceManager.SetDidSendRieErrorPushNotification(RieErrorSide.Right, didSend);
                    break;
                case RieErrorSide.Left:
                    persistenceManager.SetUserSetting("settings.rie.didsendrieerrorpushnotificationforleftside", didSend);
                    break;
                case RieErrorSide.Right:
                    persistenceManager.SetUserSetting("settings.rie.didsendrieerrorpushnotificationforrightside", didSend);
                    break;
            }
        }

        public static bool GetDidSendRieErrorPushNotification(this IPersistenceManager persistenceManager, RieErrorSide side)
        {
            switch (side)
            {
                case RieErrorSide.Left:
                    return persistenceManager.GetUserSettingAsBool("settings.rie.didsendrieerrorpushnotificationforleftside");
                case RieErrorSide.Right:
                    return persistenceManager.GetUserSettingAsBool("settings.rie.didsendrieerrorpushnotificationforrightside");
                case RieErrorSide.Both:
                    // Same AND rule as the dialog flag, but over the notification keys.
                    return persistenceManager.GetDidSendRieErrorPushNotification(RieErrorSide.Left) && persistenceManager.GetDidSendRieErrorPushNotification(RieErrorSide.Right);
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
        }

        public static string GetLastSentRieStatus(this IPersistenceManager persistenceManager, HearingInstrumentSide side)
        {
            switch (side)
            {
                case HearingInstrumentSide.Left:
                    return persistenceManager.GetUserSettingAsString("settings.rie.lastsentriedataleft");
                // Every side other than Left, not only Right, uses the right-side key.
                default:
                    return persistenceManager.GetUserSettingAsString("settings.rie.lastsentriedataright");
            }
        }

        public static void SetLastSentRieStatus(this IPersistenceManager persistenceManager, HearingInstrumentSide side, string valueSent)
        {
            switch (side)
            {
                case HearingInstrumentSide.Left:
                    persistenceManager.SetUserSetting("settings.rie.lastsentriedataleft", valueSent);
                    break;
                // Same mapping as the getter, so a value written for any non-Left side is read
                // back from the right key.
                default:
                    persistenceManager.SetUserSetting("settings.rie.lastsentriedataright", valueSent);
                    break;
            }
        }
    }
}
